/*
 * Fills config assets from MySQL tables. For each non-abstract ConfigObject subclass in the loaded
 * assemblies, it selects every row from the table named after the class and finds the matching
 * asset under Resources by the row's Id. It then copies column values into the fields whose
 * HeaderAttribute names a column. Subclasses hook in through OnFindNull, which supplies an asset
 * Resources lacks, OnReadSingle after each row, and OnReadComplete after all types. Any exception
 * ends the whole load and is only logged.
 */
using System;
using System.IO;
using System.Reflection;
using MySql.Data.MySqlClient;
using UnityEngine;
using EvviDor.Shared.Config;

namespace EvviDor.Shared.Tool
{
    public class MySqlReader
    {
        public string connString = "server=db.example;uid=config_user;pwd=PASSWORD_PLACEHOLDER;database=config_db";
        
        public MySqlReader()
        {
            
        }

        public MySqlReader(string conn)
        {
            connString = conn;
        }
        
        public void LoadConfigs()
        {
            // One connection serves every table and is disposed once, in finally.
            MySqlConnection connection = new MySqlConnection(connString);
            
            try
            {
                System.Type superType = typeof(ConfigObject);
                var asms = AppDomain.CurrentDomain.GetAssemblies();
                foreach (var asm in asms)
                {
                    // Every assembly in the domain is scanned, so config classes from other
                    // assemblies are loaded too.
                    var types = asm.GetTypes();
                    foreach (var type in types)
                    {
                        if (!type.IsSubclassOf(superType) || type.IsAbstract)
                        {
                            continue;
                        }

                        // The connection is opened per type and closed at the end of this loop
                        // body, so it is never opened twice.
                        connection.Open();
                        // The table name is the class name in lower case, so MapConfig reads
                        // `mapconfig`. Any backtick is doubled so it stays inside the quoted name.
                        string selectCommand = "SELECT * FROM `" + type.Name.ToLower().Replace("`", "``") + "`";
                        Debug.Log("Config SQL:" + selectCommand);
                        MySqlCommand sql = new MySqlCommand(selectCommand, connection);
                        MySqlDataReader dr = sql.ExecuteReader();

                        while (dr.Read())
                        {
                            // Each table needs an Id column, and its value selects the asset.
                            int id = Convert.ToInt32(dr["Id"]);                            
                            string root = Path.Combine(ConfigObject.ResFolder, type.Name);
                            // For MapConfig with Id 3 this gives ResFolder/MapConfig/mapconfig_3.
                            // The folder keeps the class's case and the file name is lower case.
                            string path = Path.Combine(root, ConfigFileName(type, id));
                            
                            ConfigObject config = Resources.Load<ConfigObject>(path);
                            // A missing Unity object compares false, so this catches a failed
                            // Resources.Load.
                            if (!config)
                            {
                                config = OnFindNull(type, id);
                            }

                            if (!config)
                            {
                                Debug.LogError("[config]null type:" + type.Name + " id:" + id);
                                // A row with no asset is skipped, and later rows still load.
                                continue;
                            }

                            // GetFields returns public fields only, so a non-public field with a
                            // HeaderAttribute is not filled.
                            FieldInfo[] fields = type.GetFields();
                            foreach (var field in fields)
                            {
                                var atr = field.GetCustomAttribute<HeaderAttribute>(false);
                                if (atr == null)
                                {
                                    continue;
                                }

                                int ordinal;
                                try
                                {
                                    // GetOrdinal throws for an unknown column, and the field then
                                    // keeps its value.
                                    ordinal = dr.GetOrdinal(atr.header);
                                }
                                catch
                                {
                                    Debug.LogWarning("[MySqlConfigReader]column not found:" + atr.header);
                                    continue;
                                }
                                // A NULL keeps the field's value; any other value is converted to
                                // the field type, as a column's type may differ from it.
                                if (dr.IsDBNull(ordinal)) continue;
                                // InvariantCulture governs the conversion, so a string column
                                // "1.5" becomes 1.5f in any locale.
                                field.SetValue(config, Convert.ChangeType(dr[ordinal], field.FieldType, System.Globalization.CultureInfo.InvariantCulture),
                                    BindingFlags.GetField | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                                    System.Globalization.CultureInfo.CurrentCulture);
                            }

                            OnReadSingle(config);
                        }

                        dr.Close();
                        connection.Close();
                    }
                }

                // This runs only when every type loaded without an exception.
                OnReadComplete();
            }
            catch (Exception e)
            {
                // Logging is the only handling here: the remaining rows and types are not read,
                // and OnReadComplete is skipped.
                Debug.LogError(e.Message + "\n" + e.StackTrace);
            }
            finally
            {
                connection.Dispose();
            }
        }
        
        protected string ConfigFileName(System.Type type, int id)
        {
            // MapConfig with id 3 gives mapconfig_3, which must match the asset's name under
            // Resources.
            return type.Name.ToLower() + "_" + id;
        }
        
        protected string ConfigFileName(ConfigObject config)
        {
            return ConfigFileName(config.GetType(), config.id);
        }

        /// <summary>
        /// By default nothing is found, so a missing asset is logged and its row skipped.
        /// </summary>
        protected virtual ConfigObject OnFindNull(System.Type type, int id)
        {
            return null;
        }
        
        protected virtual void OnReadComplete()
        {
            
        }

        protected virtual void OnReadSingle(ConfigObject config)
        {
            
        }

        protected virtual void OnReadInit()
        {
            
        }
    }
}
