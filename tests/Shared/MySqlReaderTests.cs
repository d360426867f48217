/*
 * Runs MySqlReader against a live MySQL database: it writes rows into gameconfig, bulletconfig and
 * a throwaway probeconfig table, calls LoadConfigs, and checks three things. Existing assets are
 * filled in place, columns a table lacks are skipped, and rows with no asset go to OnFindNull. The
 * assets are saved as JSON first, and in finally they are restored and the rows deleted, so other
 * tests see the shipped data.
 */
using System;
using System.Collections.Generic;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using MySql.Data.MySqlClient;
using UnityEngine;
using Xunit;

namespace EvviDor.Tests
{
    /// <summary>A config type with no asset, whose table the test makes without the column of `missing` and with a DOUBLE for a float.</summary>
    public class ProbeConfig : ConfigObject<ProbeConfig>
    {
        /// <summary>
        /// Columns are matched to fields by this Header text; probeconfig has no such column, so
        /// the field keeps its default of 7.
        /// </summary>
        [Header("缺少")]
        public int missing = 7;
        [Header("名称")]
        public string probeName;
        [Header("数值")]
        public float probeValue;
    }

    /// <summary>Gives a new asset for each row that has none, and notes that the load completed.</summary>
    public class ProbeReader : MySqlReader
    {
        /// <summary>
        /// Each asset made for a row that had none, keyed by type name and id, such as
        /// ProbeConfig_3.
        /// </summary>
        public readonly Dictionary<string, ConfigObject> made = new Dictionary<string, ConfigObject>();
        public bool complete;

        public ProbeReader(string conn) : base(conn) { }

        /// <summary>
        /// The instance returned here is the one the reader then fills from the row.
        /// </summary>
        protected override ConfigObject OnFindNull(System.Type type, int id)
        {
            return made[type.Name + "_" + id] = (ConfigObject)ScriptableObject.CreateInstance(type);
        }

        protected override void OnReadComplete()
        {
            complete = true;
        }
    }

    public class MySqlReaderTests
    {
        /// The test database: EVVIDOR_CONFIG_DB, else the one that .ci/run makes on this machine.
        static readonly string conn = Environment.GetEnvironmentVariable("EVVIDOR_CONFIG_DB")
            ?? "server=127.0.0.1;port=3306;uid=evvidor;pwd=evvidor;database=evvidor_config";

        static void Exec(MySqlConnection db, string sql, params object[] values)
        {
            using var cmd = new MySqlCommand(sql, db);
            // Values bind in order to @p0, @p1 and so on, matching the names in the SQL.
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Also runs before the inserts, so rows left by an aborted earlier run cannot collide on
        /// Id.
        /// </summary>
        static void Clean(MySqlConnection db)
        {
            Exec(db, "DROP TABLE IF EXISTS probeconfig");
            Exec(db, "DELETE FROM gameconfig WHERE Id IN (@p0, @p1)", 1, 2);
            Exec(db, "DELETE FROM bulletconfig WHERE Id = @p0", 2);
        }

        [Fact]
        public void LoadConfigs_FillsTheAssets_SkipsMissingColumns_AndAsksForMissingAssets()
        {
            var game = ConfigObject<GameConfig>.Find(1);
            var bullet = Resources.Load<BulletConfig>("Configs/BulletConfig/bulletconfig_2");
            // Snapshots taken before loading, since LoadConfigs overwrites these shared assets in
            // place.
            string gameJson = JsonUtility.ToJson(game), bulletJson = JsonUtility.ToJson(bullet);
            using var db = new MySqlConnection(conn);
            db.Open();
            try
            {
                Clean(db);
                Exec(db, "CREATE TABLE probeconfig (Id INT NOT NULL PRIMARY KEY, `名称` VARCHAR(255), `数值` DOUBLE) DEFAULT CHARSET=utf8mb4");
                Exec(db, "INSERT INTO gameconfig (Id, `战斗时长`, `准备时间`, `模式名称`) VALUES (@p0, @p1, @p2, @p3)", 1, 120, 2.5f, "团队");
                Exec(db, "INSERT INTO gameconfig (Id, `参加人数`) VALUES (@p0, @p1)", 2, 8);
                Exec(db, "INSERT INTO bulletconfig (Id, `名称`, `伤害值`, `飞行速度`) VALUES (@p0, @p1, @p2, @p3)", 2, "火球", 45, 7.5f);
                // Row 3 puts 1.5 into the DOUBLE column; row 4 holds NULLs to show that they leave
                // the fields untouched.
                Exec(db, "INSERT INTO probeconfig (Id, `名称`, `数值`) VALUES (@p0, @p1, @p2), (@p3, NULL, NULL)", 3, "探针", 1.5, 4);

                var reader = new ProbeReader(conn);
                reader.LoadConfigs();

                Assert.True(reader.complete);
                // Filled in place: the asset Resources.Load returns is the same instance.
                Assert.Same(game, Resources.Load<GameConfig>("Configs/GameConfig/gameconfig_1"));
                Assert.Same(bullet, ConfigObject<BulletConfig>.Find(2));
                // maxPlayer stays 0 because row 1 leaves that column NULL.
                Assert.Equal((1, 120, 2.5f, "团队", 0), (game.configId, game.timeLength, game.prepareTime, game.modeName, game.maxPlayer));
                Assert.Equal(("火球", 45, 7.5f, 0f), (bullet.bulletName, bullet.damageValue, bullet.speed, bullet.range));
                // Rows without an asset went through OnFindNull: GameConfig 2, and the probes, whose missing column was
                // skipped, the DOUBLE converted and the NULLs left as they were.
                Assert.Equal(new[] { "GameConfig_2", "ProbeConfig_3", "ProbeConfig_4" }, new SortedSet<string>(reader.made.Keys));
                // Row 2 sets only the player count, and the new asset gets it.
                Assert.Equal(8, ((GameConfig)reader.made["GameConfig_2"]).maxPlayer);
                var probe = (ProbeConfig)reader.made["ProbeConfig_3"];
                Assert.Equal((3, 7, "探针", 1.5f), (probe.configId, probe.missing, probe.probeName, probe.probeValue));
                probe = (ProbeConfig)reader.made["ProbeConfig_4"];
                // The NULL row leaves the name null and the value at 0.
                Assert.Equal((4, (string)null, 0f), (probe.configId, probe.probeName, probe.probeValue));
            }
            finally
            {
                Clean(db);
                // FromJsonOverwrite writes the snapshot back into the same instances rather than
                // replacing them.
                JsonUtility.FromJsonOverwrite(gameJson, game);
                JsonUtility.FromJsonOverwrite(bulletJson, bullet);
            }
        }
    }
}
