/*
 * Checks lookups of config assets: ConfigObject<T>.Find by id, ResourceLoader by id or by asset
 * name, and TeamConfig's realm rules for ally and hostile, including team 0 and ids that have no
 * config. Reload must hand back the very same instances, so edits made in memory survive it.
 */
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using UnityEngine;
using Xunit;

namespace EvviDor.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void ConfigObject_FindsRowsById_MissingIdIsNull_ReloadKeepsTheAssets()
        {
            var blue = ConfigObject<TeamConfig>.Find(2);
            Assert.Equal((2, 2, "蓝队"), (blue.id, blue.realm, blue.Name));
            Assert.Null(ConfigObject<TeamConfig>.Find(99));
            // head is the entry with id 0.
            Assert.Equal(0, TeamConfig.head.id);
            Assert.Same(blue, TeamConfig.FindTeam(2));

            ConfigObject<TeamConfig>.Reload();                // loaded again: the same assets, so edits to them hold
            Assert.Same(blue, ConfigObject<TeamConfig>.Find(2));
            Assert.Same(blue, Resources.Load<ConfigObject>("Configs/TeamConfig/teamconfig_2"));
        }

        [Fact]
        public void ResourceLoader_FindsAPreloadedTypeByIdThenByName()
        {
            var blue = ConfigObject<TeamConfig>.Find(2);
            // LoadObject<ConfigObject> searches the configs of every type, so id 2 is found
            // without naming TeamConfig.
            Assert.Equal(2, ResourceLoader.LoadObject<ConfigObject>(2).id);   // the configs of every type
            Assert.Same(blue, ResourceLoader.LoadObject<ConfigObject>(blue.name));
        }

        [Fact]
        public void TeamConfig_RealmsDecideHostility_NeutralIsNeverAllied_UnknownIdsAreHostile()
        {
            var red = TeamConfig.FindTeam(1);
            // An instance made at runtime with only realm copied over is still an ally, so
            // alliance is decided by realm, not by id or asset.
            var redToo = ScriptableObject.CreateInstance<TeamConfig>();
            redToo.realm = red.realm;
            Assert.True(red.IsAlly(redToo) && !red.IsHostile(redToo));
            Assert.True(TeamConfig.IsHostile(1, 2) && !TeamConfig.IsAlly(1, 2));
            // Team 0 is hostile to every team, itself included.
            Assert.True(TeamConfig.IsHostile(1, 0) && TeamConfig.IsHostile(0, 1) && TeamConfig.IsHostile(0, 0));
            Assert.False(TeamConfig.IsAlly(1, 0) || TeamConfig.IsAlly(0, 1) || TeamConfig.IsAlly(0, 0));
            // An id with no config, 99 here, counts as hostile in both directions and never as an
            // ally.
            Assert.True(TeamConfig.IsHostile(1, 99) && TeamConfig.IsHostile(99, 1));
            Assert.False(TeamConfig.IsAlly(1, 99) || TeamConfig.IsAlly(99, 1));
        }
    }
}
