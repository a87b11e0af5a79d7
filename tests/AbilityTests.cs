/*
 * Plays scripted matches and checks how unit abilities change targeting, stats and health: taunt,
 * stealth, explode, leadership and the Brute's growth on a kill. Each test starts through
 * MatchTests.StartMatch, casts units for either side at fixed points, moves game time on with wait
 * commands or WaitFor polls, then reads unit state through Units, filtered by team net id and
 * spell id. Some tests first write an extra trigger entry into the shared parsed spell data, so
 * that one trigger path is exercised. Every test ends by requiring that the engine recorded no
 * exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static SummonersLeague.Tests.MatchTests;

namespace SummonersLeague.Tests
{
    /// <summary>The units' abilities in a match (summoners: the player's at x 10, the bot's at x -10).</summary>
    public class AbilityTests : SceneTest
    {
        /// <summary>
        /// The bot's team key is its player network's net id, which Units compares with each unit's
        /// clientID.
        /// </summary>
        private static uint BotTeam => MatchTests.Bot.PlayerNetwork.netId.Value;

        [Fact]
        public void Brute_TauntsNearbyEnemiesOffTheNearerSummonerAndGrowsOnAKill()
        {
            StartMatch();
            Run("wait 1"); // mana for the Brute
            // At x 8.8 the Grunts stand 1.2 from the player's summoner at x 10, and the Brute at x
            // 6 is 2.8 away, so the Brute is the farther of the two.
            Assert.True(MatchTests.Bot.CastSpell(1, new Vector3(8.8f, 0, 0))); // Grunts beside the player's summoner
            Assert.True(Me.CastMinion(3, new Vector3(6, 0, 0)));
            Run("wait 0.5");
            Spell brute = Assert.Single(Units(Me.netId.Value, 3));
            List<Spell> grunts = Units(BotTeam, 1);

            // Spell 1 spawns as a group of two.
            Assert.Equal(2, grunts.Count);
            Assert.All(grunts, g => Assert.True(g.effects.IsFlagSet(Spell.Effects.Taunted)));
            // The taunt has turned both Grunts away from the summoner beside them and onto the
            // Brute.
            Assert.All(grunts, g => Assert.Same(brute, g.Target));

            // The first Boost shows as damage rising above its starting 2. The poll gives the
            // fight up to 10 seconds.
            Assert.True(WaitFor(() => brute.Data.dmg > 2, 10));
            Assert.Contains(grunts, g => g.Health.IsDead());
            // One Boost is expected, taking damage from 2 to 3 and max health to 9.
            Assert.Equal(3, brute.Data.dmg);
            Assert.Equal(9, brute.Health.MaxHealth);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Taunt_OnANewUnitTauntsOnlyTheEnemiesThatSpawnInItsRange()
        {
            StartMatch();
            // This writes an OnNewUnit entry with the value false into the Brute's Taunt triggers,
            // in the spell data that every later cast reads.
            ProfileManager.Instance.xmlParser.Spells[3].Abilities[Ability.Type.Taunt].triggers[Ability.TriggerType.OnNewUnit] = false;
            // Full mana lets the three casts go through without waiting for income.
            Me.manabar.CurMana = Mana.Max;
            Assert.True(Me.CastMinion(3, new Vector3(6, 0, 0)));
            Run("wait 0.1");
            Spell brute = Assert.Single(Units(Me.netId.Value, 3));
            // The friendly Grunts spawn 1 unit from the Brute.
            Assert.True(Me.CastMinion(1, new Vector3(6, 0, 1)));
            // The enemy Grunts spawn about 1.5 from the Brute, inside the Taunt Range of 3 that
            // DataTests reads from the data.
            Assert.True(MatchTests.Bot.CastSpell(1, new Vector3(7.5f, 0, 0)));
            Run("wait 0.1");

            // Units that spawn on the Brute's own side are never taunted, even inside its range.
            Assert.All(Units(Me.netId.Value, 1), g => Assert.False(g.effects.IsFlagSet(Spell.Effects.Taunted)));
            Assert.All(Units(BotTeam, 1), g => Assert.Same(brute, g.Target));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Stealth_EnemiesPassTheSneakByUntilItsFirstHit()
        {
            StartMatch();
            // The sneak stands at x -2, in the path of the player's Grunts as they walk toward the
            // bot's summoner at x -10.
            Assert.True(MatchTests.Bot.CastSpell(4, new Vector3(-2, 0, 0)));
            Assert.True(Me.CastMinion(1, new Vector3(3, 0, 0)));
            Run("wait 0.5");
            Spell sneak = Assert.Single(Units(BotTeam, 4));
            List<Spell> grunts = Units(Me.netId.Value, 1);

            Assert.True(sneak.effects.IsFlagSet(Spell.Effects.Stealthed));
            // While stealthed the sneak is passed by, and the Grunts keep the bot's summoner as
            // their target.
            Assert.All(grunts, g => Assert.Same(UnitManager.GetSummoner(BotTeam), g.Target));

            // The first injury to a Grunt marks the sneak's first hit, which must end its stealth.
            Assert.True(WaitFor(() => grunts.Any(g => g.Health.IsInjured()), 5));
            Assert.False(sneak.effects.IsFlagSet(Spell.Effects.Stealthed));
            // All Grunts must switch to the sneak within one second of that hit.
            Assert.True(WaitFor(() => grunts.All(g => g.Target == sneak), 1));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Explode_ADoubleTappedBeholderDiesAndBlastsTheNearbySummonerForItsHealth()
        {
            StartMatch();
            Spell summoner = UnitManager.GetSummoner(BotTeam);
            Run("wait 1"); // mana for the Beholder
            // At x -8 the Beholder is 2 units from the bot's summoner.
            Assert.True(Me.CastMinion(6, new Vector3(-8, 0, 0)));
            Run("wait 0.1");
            Spell beholder = Assert.Single(Units(Me.netId.Value, 6));
            // The blast is expected to equal the Beholder's health at the moment of the cast.
            // damaged adds up every hit the bot's summoner takes once the callback is hooked.
            int blast = beholder.Health.CurHealth, damaged = 0;
            string path = "Beholder(Clone)";

            Run("click " + path);
            Assert.False(beholder.Health.IsDead()); // a single tap
            Run("click " + path);

            Assert.True(beholder.Health.IsDead());
            // The callback is hooked only after the second tap, so the wait passes only if the
            // blast damage lands after the death.
            summoner.Health.DamageCallback += damage => damaged += damage;
            Assert.True(WaitFor(() => damaged > 0, 3));
            Assert.Equal(blast, damaged);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Explode_OnANewUnitTheBeholderIgnoresItsOwnSpawn()
        {
            StartMatch();
            // This writes an OnNewUnit entry with the value false into the Beholder's Explode
            // triggers.
            ProfileManager.Instance.xmlParser.Spells[6].Abilities[Ability.Type.Explode].triggers[Ability.TriggerType.OnNewUnit] = false;
            Me.manabar.CurMana = Mana.Max;
            Assert.True(Me.CastMinion(6, new Vector3(6, 0, 0)));
            Run("wait 0.5");

            // The Beholder's own spawn is a new unit, yet it must not set off its explosion.
            Assert.False(Assert.Single(Units(Me.netId.Value, 6)).Health.IsDead());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Leadership_TheCaptainRaisesTheDamageOfFriendlyMinionsWithinItsRange()
        {
            StartMatch();
            Mana botMana = MatchTests.Bot.GetComponent<Mana>();
            botMana.CurMana = Mana.Max; // the bot pays for each cast
            Assert.True(MatchTests.Bot.CastSpell(1, new Vector3(-5, 0, 0)));
            Assert.True(MatchTests.Bot.CastSpell(2, new Vector3(-5, 0, 6))); // out of the Captain's range
            Run("wait 0.1");
            Assert.True(MatchTests.Bot.CastSpell(8, new Vector3(-6, 0, 0)));
            Run("wait 0.1");
            Spell far = Assert.Single(Units(BotTeam, 2));

            // Grunts cast before the Captain still gain its damage bonus, going from 1 to 2.
            Assert.All(Units(BotTeam, 1), g => Assert.Equal(2, g.Data.dmg));

            botMana.CurMana = Mana.Max;
            Assert.True(MatchTests.Bot.CastSpell(2, new Vector3(-6.5f, 0, -1))); // a newcomer beside it
            Run("wait 0.1");
            Spell near = Units(BotTeam, 2).Single(u => u != far);
            // The newcomer at (-6.5, 0, -1) is about 1.1 from the Captain and reaches damage 2
            // within 3 seconds.
            Assert.True(WaitFor(() => near.Data.dmg == 2, 3));
            // The far Thrower at (-5, 0, 6) is about 6.1 from the Captain and keeps its base
            // damage of 1.
            Assert.Equal(1, far.Data.dmg);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Leadership_TriggeredAgainItStillLeadsEachMinionOnce()
        {
            StartMatch();
            // This writes an OnTrigger entry with the value false into the Captain's Leadership
            // triggers.
            ProfileManager.Instance.xmlParser.Spells[8].Abilities[Ability.Type.Leadership].triggers[Ability.TriggerType.OnTrigger] = false;
            Me.manabar.CurMana = Mana.Max;
            Assert.True(Me.CastMinion(1, new Vector3(6, 0, 6))); // out of the Captain's range
            Assert.True(Me.CastMinion(8, new Vector3(6, 0, -2)));
            Run("wait 0.1", "click Captain(Clone)", "click Captain(Clone)"); // a double tap does it again
            Spell captain = Assert.Single(Units(Me.netId.Value, 8));
            List<Spell> grunts = Units(Me.netId.Value, 1);
            // The Grunts start out of range and are moved one unit forward of the Captain only
            // after both taps, so each tap's leadership can reach them.
            grunts.ForEach(g => g.transform.position = captain.transform.position + Vector3.forward);

            Run("wait 2.5");
            // Damage 2 rather than 3 means the second trigger did not lead the same Grunt again.
            Assert.All(grunts, g => Assert.Equal(2, g.Data.dmg));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
