/*
 * Hands out one lazily created SQLite connection of each kind, sync and async, through a single
 * static instance. Each is opened on first access from the database path and DateTime setting that
 * Config supplies for IConfigSQLiteManager.
 */
using SQLite;
using Ixsavik.Storage;

namespace Ixsavik.Storage
{
	public class SQLiteManager
	{
		static SQLiteManager _instance;

		SQLiteAsyncConnection _connectionAsync;
		SQLiteConnection _connectionSync;

		public static SQLiteManager Instance{
			get{
				if (_instance == null)
				{
					_instance = new SQLiteManager ();
				}
				return _instance;
			}
		}

		public static SQLiteConnection SyncConnection{
			get{
				// The sync and async connections are separate objects opened on the same path, so
				// reading one property never opens the other.
				if(Instance._connectionSync == null)
				{
					Instance.CreateSyncConnection ();
				}
				return Instance._connectionSync;
			}
		}

		public static SQLiteAsyncConnection AsyncConnection{
			get{
				if(Instance._connectionAsync == null)
				{
					Instance.CreateAsyncConnection ();
				}
				return Instance._connectionAsync;
			}
		}
	
		protected void CreateSyncConnection(){
			// Config must be able to resolve IConfigSQLiteManager before either connection
			// property is first read.
			IConfigSQLiteManager config = Config.Instance<IConfigSQLiteManager> ();

			_connectionSync = new SQLiteConnection (config.DatabasePath, config.StoreDateTimeAsTicks);
		}

		protected void CreateAsyncConnection(){
			IConfigSQLiteManager config = Config.Instance<IConfigSQLiteManager> ();

			_connectionAsync = new SQLiteAsyncConnection (config.DatabasePath, config.StoreDateTimeAsTicks);
		}
	}

	public interface IConfigSQLiteManager
	{
		string DatabasePath{ get; }
		/// <summary>
		/// Passed to the connection constructor; when true, sqlite-net stores DateTime values as
		/// ticks instead of text.
		/// </summary>
		bool StoreDateTimeAsTicks{ get; }
	}
}
