/*
 * Runs a player's spawning and spell casting on the server. Clients reach it through the CallCmd
 * methods: on the host they call the command directly, and on a remote client they write the
 * arguments into a message. The server's InvokeCmd handlers read those arguments back in the same
 * order and run the Cmd method. CmdRegisterPlayerNetwork must come first, because spawning and
 * supports use the PlayerNetwork, EffectFactory and ProjectileFactory it takes from the player
 * object. Spawning builds a unit from its SpellData, wires its actions and abilities, then spawns
 * it. A support acts on one unit (directly or through a projectile) or on a point, and both kinds
 * end with a visual effect and SpellCastedCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using SummonersLeague.Utils;
using SummonersLeague.Creatures;
using SummonersLeague.UnitEffects;

namespace SummonersLeague
{
    /// <summary>
    /// Makes a player's units and casts its supports, on the server. A spell's prefab is the one in
    /// prefabs named as the spell (case ignored): a unit for the summoner and the minions, a
    /// PoolofDrool for a ground support that stays on the lane. A unit gets its data, health (def
    /// as armor), actions and abilities before it is spawned on the network.
    /// </summary>
    public class CreatureFactory : NetworkBehaviour
    {
        /// <summary>
        /// Animation event name handed to every ranged AttackAction that CreateAction builds.
        /// </summary>
        protected const string AttackEventName = "Attack";
        protected const string CastSupportAnimationName = "CastSupport";
        /// <summary>
        /// Hashed once, for TriggerAnimation. HasClip still compares clips by the text name.
        /// </summary>
        protected static readonly int CastSupportHash = Animator.StringToHash(CastSupportAnimationName);

        /// <summary>
        /// The two spawn transforms give the summoner its position, give every unit its facing, and
        /// give the axis along which a group is spread.
        /// </summary>
        public GameObject LocalClientSpawn;
        public GameObject RemoteClientSpawn;
        /// <summary>
        /// Public so it can be set in the scene, but CmdRegisterPlayerNetwork replaces it with the
        /// player object's own EffectFactory.
        /// </summary>
        public EffectFactory effectFactory;

        /// <summary>
        /// Raised with each unit spawned, and with the target of each support cast (null on the ground).
        /// </summary>
        public event System.Action<Spell> SpellCastedCallback;

        /// <summary>
        /// GetPrefab looks up spells in this list, and RegisterAllPrefabs hands this same list to
        /// ClientScene.
        /// </summary>
        [SerializeField]
        protected List<GameObject> prefabs = new List<GameObject>();
        /// <summary>
        /// Duration passed to StartFreezeSpellRoutine for each enemy that Frostbite hits in
        /// CmdCastPositionalSupport.
        /// </summary>
        [SerializeField]
        protected float freezeTime = 3f;

        /// <summary>
        /// Both are null until CmdRegisterPlayerNetwork runs. Ranged actions read projectileFactory
        /// only when a projectile is asked for, so a callback wired earlier uses whatever value is
        /// set at that time.
        /// </summary>
        protected PlayerNetwork playerNetwork;
        protected ProjectileFactory projectileFactory;

        #region Lookups
        /// <summary>
        /// Must run on each client before the server spawns these prefabs, since a client can only
        /// instantiate a network-spawned object whose prefab it has registered.
        /// </summary>
        public void RegisterAllPrefabs()
        {
            foreach (GameObject prefab in prefabs)
            {
                ClientScene.RegisterPrefab(prefab);
            }
        }

        /// <summary>
        /// Uses SpellData's own == against the prefab name. List.Find returns the first match, or
        /// null when none matches; SpawnCreature logs that case, and CmdCastPositionalSupport
        /// treats it as a support with no object.
        /// </summary>
        protected GameObject GetPrefab(SpellData data)
        {
            return prefabs.Find(prefab => data == prefab.name);
        }

        /// <summary>
        /// The host's team spawns at LocalClientSpawn, any other at RemoteClientSpawn.
        /// </summary>
        public GameObject GetAppropriateSpawn(uint team)
        {
            // Any team id other than hostID, including one that belongs to no player, gets
            // RemoteClientSpawn.
            return team == GameManager.Instance.hostID ? LocalClientSpawn : RemoteClientSpawn;
        }

        /// <summary>
        /// Indexes the parsed spell table by id with no check of its own.
        /// </summary>
        public SpellData GetSpellData(int id)
        {
            return ProfileManager.Instance.xmlParser.Spells[id];
        }

        /// <summary>
        /// Walks the Transforms from GetComponentsInChildren, which includes parent itself and
        /// skips inactive children; the first one with the tag wins. When this returns false, child
        /// is null.
        /// </summary>
        public static bool GetChildWithTag(GameObject parent, string tag, out Transform child)
        {
            foreach (Transform t in parent.GetComponentsInChildren<Transform>())
            {
                if (t.CompareTag(tag))
                {
                    child = t;
                    return true;
                }
            }
            child = null;
            return false;
        }

        /// <summary>
        /// The third argument of string.Compare makes the name match case-insensitive, so
        /// "castsupport" counts as CastSupport.
        /// </summary>
        protected static bool HasClip(Spell spell, string clipName)
        {
            foreach (AnimationClip clip in spell.Animator.runtimeAnimatorController.animationClips)
            {
                if (string.Compare(clip.name, clipName, true) == 0)
                    return true;
            }
            return false;
        }
        #endregion

        #region Units
        /// <summary>
        /// Takes the player's PlayerNetwork, EffectFactory and ProjectileFactory. The spawn and
        /// support commands read these fields, so calling them before this one ends in a null
        /// reference.
        /// </summary>
        [Command]
        public void CmdRegisterPlayerNetwork(GameObject player)
        {
            playerNetwork = player.GetComponent<PlayerNetwork>();
            effectFactory = player.GetComponent<EffectFactory>();
            projectileFactory = player.GetComponent<ProjectileFactory>();
        }

        /// <summary>
        /// A spell of several minions (group) lays them in a row across the lane, Size apart.
        /// </summary>
        [Command]
        public void CmdSpawnCreatureByID(int id, uint team, Vector3 position)
        {
            SpellData data = GetSpellData(id);
            Transform spawn = GetAppropriateSpawn(team).transform;
            // Units are centred on position along spawn.right at offset (i - (group - 1) / 2) *
            // Size. With group 3 and Size 2, i = 0, 1, 2 gives -2, 0 and 2; with group 2 and Size
            // 1 it gives -0.5 and 0.5. A group of 0 or less spawns nothing and reports nothing.
            for (int i = 0; i < data.group; i++)
            {
                SpawnCreature(data, team, position + spawn.right * ((i - (data.group - 1) / 2f) * data.Size), spawn.rotation);
            }
        }

        [Command]
        public void CmdSpawnSummoner(uint team)
        {
            Transform spawn = GetAppropriateSpawn(team).transform;
            // The summoner is placed at the team's spawn point itself, with no offset.
            SpawnCreature(GetSpellData((int)SpellUtil.ID.Summoner), team, spawn.position, spawn.rotation);
        }

        /// <summary>
        /// Returns the new unit, or null after logging an error when the spell has no prefab.
        /// </summary>
        protected Spell SpawnCreature(SpellData data, uint team, Vector3 position, Quaternion rotation)
        {
            GameObject prefab = GetPrefab(data);
            if (prefab == null)
            {
                Debug.LogError("No prefab for spell " + data.name);
                return null;
            }

            GameObject go = Instantiate(prefab, position, rotation);
            Spell spell = go.GetComponent<Spell>();
            // Every setup step from here to NetworkServer.Spawn runs on the server, so the unit is
            // complete before it is spawned on the network.
            spell.clientID = team;
            spell.RpcSetupSpellData(data.id);
            spell.Health.SetMaxHealth(data.hp);
            spell.Health.AddArmor(data.def, 2);
            foreach (Action.Data action in data.Actions.Values)
            {
                AddAction(spell, action);
            }
            // started is false, so abilities are only registered here; this factory runs no
            // OnSpawn trigger for a fresh unit.
            AddAbilities(spell, data.Abilities, false);
            // The unit asks this callback for a target, and a unit made here always gets
            // TargettingSystem.GetClosestTarget.
            spell.GetTargetCallback += TargettingSystem.GetClosestTarget;

            NetworkServer.Spawn(go);
            // Animation speed comes from the spell's atkspd and is sent only after the unit is
            // spawned.
            spell.RpcSetupAnimationSpeed(data.atkspd);

            // The spawn effect is scaled by the spell's Size. The sound plays only when the prefab
            // names one.
            effectFactory.CmdSpawnEffectOnPosition(Effects.Type.SpawnEffect, position, data.Size);
            if (!string.IsNullOrEmpty(spell.SpawnSound))
                playerNetwork.CmdPlaySound(spell.SpawnSound, 0f);
            // Listeners hear of each unit on its own, so a group of three raises the event three
            // times.
            if (SpellCastedCallback != null)
                SpellCastedCallback(spell);
            return spell;
        }

        /// <summary>
        /// Builds the action the data names; one with a group joins that group's ActionGroup at its
        /// rank, the group made with its first. Stationary, Leadership and Taunt have no behaviour of
        /// their own (they are read from the data) and add nothing.
        /// </summary>
        public void AddAction(Spell spell, Action.Data data)
        {
            // CreateAction returns null for types that have no behaviour here, which ends the
            // method without touching the unit's actions.
            Action.Action action = CreateAction(spell, data);
            if (action == null)
                return;

            // Init runs before the action is stored, whether it goes straight into actions or into
            // a group.
            action.Init(ref spell);
            if (data.group < 0)
            {
                spell.actions.Add(action);
                return;
            }

            // Actions are compared to a type with their own ==, then the group is matched by
            // GroupID. For example, two actions with group 1 and ranks 0 and 1 leave one
            // ActionGroup(1) in actions, holding both at those ranks, placed where the first of
            // them arrived.
            Action.ActionGroup group = (Action.ActionGroup)spell.actions.Find(a => a == Action.Type.Group && ((Action.ActionGroup)a).GroupID == data.group);
            if (group == null)
            {
                // The group is created and initialised only when its first member arrives.
                group = new Action.ActionGroup(data.group);
                group.Init(ref spell);
                spell.actions.Add(group);
            }
            group.AddAction(data.groupRank, action);
        }

        /// <summary>
        /// A healer with a projectile heals from range, without one in melee. Attacks take their
        /// damage from the "OnAttackEvent" animation event: "Melee" for melee, "Attack" for ranged.
        /// </summary>
        protected Action.Action CreateAction(Spell spell, Action.Data data)
        {
            // Computed before the switch so that both the melee and the ranged branch are told
            // whether they heal.
            bool isHealer = data.type == Action.Type.Healer;
            switch (data.type)
            {
                case Action.Type.NavMeshMovement:
                    return new Action.NavMeshMovement(data);
                case Action.Type.Movement:
                    return new Action.Movement(data);
                case Action.Type.MeleeAttack:
                // The guarded Healer case must stay above the unguarded one, because case labels
                // are tried in order; a healer whose unit has no projectile is therefore built as
                // melee. The test reads the unit's Data, not the action's data.
                case Action.Type.Healer when spell.Data.projectile == Projectiles.Type.None:
                    Action.MeleeAttack melee = new Action.MeleeAttack(data, isHealer);
                    // Damage lands when the unit's animation raises its damage event, not when the
                    // action starts its attack.
                    spell.AnimationEventHandler.DamageCallback += melee.DoDamage;
                    return melee;
                case Action.Type.Healer:
                case Action.Type.RangedAttack:
                    Action.AttackAction attack = new Action.AttackAction(AttackEventName, data, isHealer);
                    // Each projectile this attack asks for is launched through projectileFactory,
                    // which is read at launch time. Its hit is reported back to this same attack's
                    // OnProjectileHit.
                    attack.SpawnProjectileCallback += (type, targetID, position, damage, ignoreEvasion) =>
                        projectileFactory.SpawnProjectile(type, targetID, position, damage, ignoreEvasion, attack.OnProjectileHit);
                    spell.AnimationEventHandler.DamageCallback += attack.DoDamage;
                    return attack;
            }
            return null;
        }

        /// <summary>
        /// Registers one ability of its kind for each named. Given to a unit already started, they
        /// are started here and those triggered on spawn act at once.
        /// </summary>
        protected void AddAbilities(Spell spell, Dictionary<Ability.Type, Ability.Information> abilities, bool started)
        {
            // Goes over every entry. A type that CreateAbility does not know is skipped without
            // being registered.
            foreach (KeyValuePair<Ability.Type, Ability.Information> kvp in abilities)
            {
                Ability.IAbility ability = CreateAbility(kvp.Key, kvp.Value);
                if (ability == null)
                    continue;

                // Registration comes first, so the handler holds the ability even when it is not
                // started here.
                spell.abilityHandler.RegisterAbility(ability, kvp.Value);
                bool undo;
                if (started)
                {
                    ability.Init(spell);
                    // The bool stored with the OnSpawn trigger picks the call: true undoes the
                    // ability and false does it. With no OnSpawn entry, nothing runs now.
                    if (kvp.Value.triggers.TryGetValue(Ability.TriggerType.OnSpawn, out undo))
                    {
                        if (undo) ability.UndoAbility(spell);
                        else ability.DoAbility(spell);
                    }
                }
            }
        }

        /// <summary>
        /// Only these six types get an object. Any other type returns null, and AddAbilities skips
        /// it.
        /// </summary>
        protected static Ability.IAbility CreateAbility(Ability.Type type, Ability.Information information)
        {
            switch (type)
            {
                case Ability.Type.Boost: return new Ability.BoostAbility(information);
                case Ability.Type.Explode: return new Ability.ExplodeAbility(information);
                case Ability.Type.Leadership: return new Ability.LeadershipAbility(information);
                case Ability.Type.Stealth: return new Ability.StealthAbility(information);
                case Ability.Type.Taunt: return new Ability.TauntAbility(information);
                case Ability.Type.Unroot: return new Ability.UnrootAbility(information);
            }
            return null;
        }
        #endregion

        #region Supports
        /// <summary>
        /// The caster's summoner plays "CastSupport", whose "Support" event sends the support off;
        /// a summoner without that clip has it come from the camera at once.
        /// </summary>
        [Command]
        public void CmdCastSupport(int id, uint caster, uint target)
        {
            SpellData data = GetSpellData(id);
            // The target is found by its network id among all units, and the caster is the
            // summoner of the caster's team.
            Spell targetSpell = UnitManager.GetAllUnits().Find(unit => unit.netId.Value == target);
            Spell summoner = UnitManager.GetSummoner(caster);
            // If either one is missing, the mana is restored and the method ends before
            // SpellCastedCallback, so listeners only hear of casts that went ahead.
            if (targetSpell == null || summoner == null)
            {
                playerNetwork.RestoreMana(id);
                return;
            }

            if (!HasClip(summoner, CastSupportAnimationName))
            {
                // fromCamera is true here, so the support starts from the main camera.
                ProjectileSupport(targetSpell, data, caster, true);
            }
            else
            {
                // The handler gets fromCamera false and hooks the summoner's damage and effect
                // events. The support therefore leaves when the CastSupport animation raises those
                // events, not now.
                SupportProjectileHandler handler = new SupportProjectileHandler(this, summoner, targetSpell, data, caster, false);
                summoner.AnimationEventHandler.DamageCallback += handler.SpawnProjectile;
                summoner.AnimationEventHandler.EffectCallback += handler.SpawnEffect;
                summoner.TriggerAnimation(CastSupportHash);
            }
            // Raised as soon as the cast starts, before any projectile lands or the animation
            // reaches its event.
            if (SpellCastedCallback != null)
                SpellCastedCallback(targetSpell);
        }

        /// <summary>
        /// A support with a prefab (Pool of Drool) is laid there; any other hits the enemy minions
        /// within its atkrng for its dmg: Frostbite also freezes them, Earthshake hits the frozen only.
        /// </summary>
        [Command]
        public void CmdCastPositionalSupport(int id, uint caster, Vector3 position)
        {
            SpellData data = GetSpellData(id);
            GameObject prefab = GetPrefab(data);
            if (prefab != null)
            {
                // A prefab without a PoolofDrool is still spawned; it is just not given the spell
                // data.
                GameObject go = Instantiate(prefab, position, Quaternion.identity);
                PoolofDrool pool = go.GetComponent<PoolofDrool>();
                if (pool != null)
                    pool.Init(data);
                NetworkServer.Spawn(go);
            }
            else
            {
                // Every unit within atkrng of the point is checked, and allies of the caster are
                // skipped. For example, with Earthshake a frozen enemy takes dmg while an enemy
                // that is not frozen is passed over.
                foreach (Spell unit in UnitManager.GetAllInRange(position, data.atkrng))
                {
                    if (!UnitManager.IsEnemyUnit(unit, caster) || (data == SpellUtil.ID.Earthshake && !unit.effects.IsFlagSet(Spell.Effects.Frozen)))
                        continue;

                    // Only the damage amount is set; no modifiers are added.
                    unit.Health.DoDamage(new Health.Damage { damage = data.dmg });
                    // The freeze starts after the hit and lasts freezeTime.
                    if (data == SpellUtil.ID.FrostbiteMinions)
                        unit.Effect.StartFreezeSpellRoutine(freezeTime);
                }
            }
            // The effect and the null callback follow whichever branch ran.
            ShowSupportEffect(data, position);
            if (SpellCastedCallback != null)
                SpellCastedCallback(null);
        }

        /// <summary>
        /// Sends the support at its target: its projectile from the caster's "ProjectileSpawn" child
        /// (or from the camera), acting on arrival; without a projectile it acts at once. A target
        /// gone by now gives the caster its mana back.
        /// </summary>
        public void ProjectileSupport(Spell target, SpellData data, uint team, bool fromCamera)
        {
            if (target == null || target.Health.IsDead())
            {
                playerNetwork.RestoreMana(data.id);
                return;
            }

            Spell caster = UnitManager.GetSummoner(team);
            Transform spawn;
            // The start point is tried in this order: the main camera when fromCamera is set or
            // the team has no summoner; then the summoner's first active child tagged
            // ProjectileSpawn; then the summoner's own position.
            Vector3 from = fromCamera || caster == null ? Camera.main.transform.position
                : GetChildWithTag(caster.gameObject, "ProjectileSpawn", out spawn) ? spawn.position : caster.transform.position;
            if (data.projectile == Projectiles.Type.None)
                ApplySupport(target, data);
            else
                projectileFactory.Launch(data.projectile, from, target, (Spell hit) => ApplySupport(hit, data));
        }

        /// <summary>
        /// With an atkrng the support bursts around the unit for dmg, sparing it (Outburst); else it
        /// deals dmg to it (negative heals, "all" kills). A MovespdScale other than 1, and the
        /// actions and abilities the support names, it gives the unit for good.
        /// </summary>
        protected void ApplySupport(Spell target, SpellData data)
        {
            // Checked before dmg, so a spell with both an atkrng and a dmg always explodes and
            // never damages the unit directly.
            if (data.atkrng > 0)
            {
                playerNetwork.CmdSpawnExplosion(target.transform.position, data.atkrng, data.dmg, data.dmg, target.gameObject);
            }
            else if (data.dmg != 0)
            {
                Health.Damage damage = new Health.Damage();
                damage.damage = data.dmg;
                // A negative amount, such as dmg -20, goes through DoDamage with IgnoreEvasion
                // set, while a positive one goes without it.
                if (data.dmg < 0)
                    damage.modifiers.SetFlag(Health.Damage.Modifier.IgnoreEvasion);
                target.Health.DoDamage(damage);
            }

            // A spell with MovespdScale 1 and no actions or abilities, such as a plain damage or
            // heal, adds no modifier.
            if (data.MovespdScale != 1 || data.Actions.Count > 0 || data.Abilities.Count > 0)
            {
                // The modifier carries only these three values. Its Actions and Abilities are the
                // same collection objects as the spell's data, not copies.
                SpellData modifier = new SpellData();
                modifier.MovespdScale = data.MovespdScale;
                modifier.Actions = data.Actions;
                modifier.Abilities = data.Abilities;
                target.sdHandler.AddModifier(modifier);
                // Abilities are started at once because the unit is already running. The actions
                // are only recorded in the modifier; they are not built through AddAction.
                AddAbilities(target, data.Abilities, true);
            }
            ShowSupportEffect(data, target.transform.position);
        }

        /// <summary>
        /// The effect named as the spell (spaces left out) plus "Effect", as wide as its atkrng.
        /// </summary>
        protected void ShowSupportEffect(SpellData data, Vector3 position)
        {
            Effects.Type type;
            // For example, a spell named "Pool of Drool" looks up PoolofDroolEffect. A null name,
            // or a name with no matching type, shows nothing.
            if (data.name != null && Effects.TryGetTypeFromString(out type, data.name.Replace(" ", string.Empty) + "Effect"))
                effectFactory.CmdSpawnEffectOnPosition(type, position, data.atkrng > 0 ? data.atkrng * 2 : 1);
        }
        #endregion

        #region Generated Code
        /// <summary>
        /// Server entry for the command. It refuses to run when no server is active, then reads the
        /// argument in the order CallCmdRegisterPlayerNetwork wrote it.
        /// </summary>
        protected static void InvokeCmdCmdRegisterPlayerNetwork(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdRegisterPlayerNetwork called on client.");
                return;
            }
            ((CreatureFactory)obj).CmdRegisterPlayerNetwork(reader.ReadGameObject());
        }

        /// <summary>
        /// Reads id as a packed uint cast back to int, then team, then position, matching the write
        /// order in CallCmdSpawnCreatureByID. Changing either side alone would misread the message.
        /// </summary>
        protected static void InvokeCmdCmdSpawnCreatureByID(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdSpawnCreatureByID called on client.");
                return;
            }
            ((CreatureFactory)obj).CmdSpawnCreatureByID((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadVector3());
        }

        /// <summary>
        /// Reads the single team value that CallCmdSpawnSummoner writes.
        /// </summary>
        protected static void InvokeCmdCmdSpawnSummoner(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdSpawnSummoner called on client.");
                return;
            }
            ((CreatureFactory)obj).CmdSpawnSummoner(reader.ReadPackedUInt32());
        }

        /// <summary>
        /// Reads id, caster and target in the order CallCmdCastSupport writes them.
        /// </summary>
        protected static void InvokeCmdCmdCastSupport(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdCastSupport called on client.");
                return;
            }
            ((CreatureFactory)obj).CmdCastSupport((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
        }

        /// <summary>
        /// Reads id, caster and position in the order CallCmdCastPositionalSupport writes them.
        /// </summary>
        protected static void InvokeCmdCmdCastPositionalSupport(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdCastPositionalSupport called on client.");
                return;
            }
            ((CreatureFactory)obj).CmdCastPositionalSupport((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadVector3());
        }
        /// <summary>
        /// Client-side sender for the command. It is refused when no client is active, and on the
        /// host it runs the command directly. Otherwise it writes a header, the command id, this
        /// object's netId and the player, and sends the message on channel 0.
        /// </summary>
        public void CallCmdRegisterPlayerNetwork(GameObject player) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdRegisterPlayerNetwork called on server.");
                return;
            }
            if (isServer) {
                CmdRegisterPlayerNetwork(player);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdRegisterPlayerNetwork);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.Write(player);
            SendCommandInternal (networkWriter, 0, "CmdRegisterPlayerNetwork");
        }
        /// <summary>
        /// Same pattern as the other senders. id is written as a packed uint, so a negative id
        /// wraps on the wire and the reader's int cast restores it.
        /// </summary>
        public void CallCmdSpawnCreatureByID(int id, uint team, Vector3 position) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdSpawnCreatureByID called on server.");
                return;
            }
            if (isServer) {
                CmdSpawnCreatureByID(id, team, position);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdSpawnCreatureByID);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.WritePackedUInt32((uint)id);
            networkWriter.WritePackedUInt32(team);
            networkWriter.Write(position);
            SendCommandInternal (networkWriter, 0, "CmdSpawnCreatureByID");
        }
        /// <summary>
        /// Writes only the team after the header, id and netId.
        /// </summary>
        public void CallCmdSpawnSummoner(uint team) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdSpawnSummoner called on server.");
                return;
            }
            if (isServer) {
                CmdSpawnSummoner(team);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdSpawnSummoner);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.WritePackedUInt32(team);
            SendCommandInternal (networkWriter, 0, "CmdSpawnSummoner");
        }
        /// <summary>
        /// Writes id, caster and target, in the order InvokeCmdCmdCastSupport reads them.
        /// </summary>
        public void CallCmdCastSupport(int id, uint caster, uint target) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdCastSupport called on server.");
                return;
            }
            if (isServer) {
                CmdCastSupport(id, caster, target);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdCastSupport);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.WritePackedUInt32((uint)id);
            networkWriter.WritePackedUInt32(caster);
            networkWriter.WritePackedUInt32(target);
            SendCommandInternal (networkWriter, 0, "CmdCastSupport");
        }
        /// <summary>
        /// Writes id, caster and position, in the order InvokeCmdCmdCastPositionalSupport reads
        /// them.
        /// </summary>
        public void CallCmdCastPositionalSupport(int id, uint caster, Vector3 position) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdCastPositionalSupport called on server.");
                return;
            }
            if (isServer) {
                CmdCastPositionalSupport(id, caster, position);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdCastPositionalSupport);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.WritePackedUInt32((uint)id);
            networkWriter.WritePackedUInt32(caster);
            networkWriter.Write(position);
            SendCommandInternal (networkWriter, 0, "CmdCastPositionalSupport");
        }
        /// <summary>
        /// Binds each command id to its Invoke handler for this type. The Call methods write these
        /// same ids, so both ends must agree on them.
        /// </summary>
        static CreatureFactory () {
            kCmdCmdRegisterPlayerNetwork = -1532219606;
            NetworkBehaviour.RegisterCommandDelegate (typeof (CreatureFactory), kCmdCmdRegisterPlayerNetwork, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdRegisterPlayerNetwork));
            kCmdCmdSpawnCreatureByID = 996024492;
            NetworkBehaviour.RegisterCommandDelegate (typeof (CreatureFactory), kCmdCmdSpawnCreatureByID, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdSpawnCreatureByID));
            kCmdCmdSpawnSummoner = 662686441;
            NetworkBehaviour.RegisterCommandDelegate (typeof (CreatureFactory), kCmdCmdSpawnSummoner, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdSpawnSummoner));
            kCmdCmdCastSupport = -6484848;
            NetworkBehaviour.RegisterCommandDelegate (typeof (CreatureFactory), kCmdCmdCastSupport, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdCastSupport));
            kCmdCmdCastPositionalSupport = 1702562204;
            NetworkBehaviour.RegisterCommandDelegate (typeof (CreatureFactory), kCmdCmdCastPositionalSupport, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdCastPositionalSupport));
            NetworkCRC.RegisterBehaviour("CreatureFactory", 0);
        }

        /// <summary>
        /// Command ids, set once in the static constructor.
        /// </summary>
        static int kCmdCmdRegisterPlayerNetwork;
        static int kCmdCmdSpawnCreatureByID;
        static int kCmdCmdSpawnSummoner;
        static int kCmdCmdCastSupport;
        static int kCmdCmdCastPositionalSupport;
        #endregion
    }
}
