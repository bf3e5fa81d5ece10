/*
 * Building a ConfigTestModule needs the registered configuration to implement
 * IConfigConfigTestModule, or construction throws.
 */
namespace Ixsavik
{
    public class ConfigTestModule
    {
        public ConfigTestModule()
        {
            var config = Config.Instance<IConfigConfigTestModule>();
        }
    }

    interface IConfigConfigTestModule
    {
        bool ConfigTestModuleValue1 { get; }
        string ConfigTestModuleValue2 { get; }
    }
}
