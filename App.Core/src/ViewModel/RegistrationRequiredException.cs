/*
 * Carries no message or data of its own; only its type sets it apart.
 */
using System;

namespace App.Core.ViewModel
{
    public class RegistrationRequiredException : Exception
    {
        public RegistrationRequiredException()
            : base()
        {
        }
    }
}
