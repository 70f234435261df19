/*
 * The settings' own part: the DB2_CONNECTION_STRING environment variable, when set, replaces the
 * configured connection string of the demo database.
 */
namespace CrmDemo.Properties {
    
    
    internal sealed partial class Settings {
        
        public Settings() {
            string connectionString = global::System.Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING");
            if (connectionString != null) {
                this["crm_demoConnectionString"] = connectionString;
            }
        }
    }
}
