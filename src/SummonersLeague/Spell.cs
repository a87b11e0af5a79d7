/*
 * Server-side and client-side behaviour of one networked game creature. It caches its sibling
 * components, drives its move animation from per-frame displacement, routes target selection and
 * pointer presses to a TargettingSystem, and builds its action list from SpellData through a
 * SpellDataHandler. On the server, Start begins targetting and animation updates. Death goes
 * through the isAlive sync variable: setting it runs OnUpdateIsAlive, which disables navigation,
 * optionally plays a death clip, and then invokes destroyCallback so every registered handler can
 * deactivate the object and spawn effects. Effect flags can block enabling actions and starting
 * animations.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using SummonersLeague.Creatures;
using SummonersLeague.Utils;
using SummonersLeague.Action;
using SummonersLeague.Ability;
using SummonersLeague;

namespace SummonersLeague
{
    public class Spell : NetworkBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        #region Fields
        /// <summary>
        /// Created in Awake, which wires it to AddAction, RemoveAction and a data-changed callback;
        /// Data reads and writes go through it whenever it is non-null.
        /// </summary>
        public SpellDataHandler sdHandler;
        private Spell _target;
        private TargettingSystem targettingSystem;

        protected Unit _unit;
        protected Health _health;
        protected Animator _anim;
        protected SpellEffects _effect;
        protected NavMeshAgent _nma;
        protected NavMeshObstacle _nmo;
        protected CapsuleCollider _collider;
        protected NetworkAnimator _netAnim;
        protected AnimationEventHandler _aeh;
        protected Blinker _blinker;
        protected DividedHealthBar _healthbar;

        [HideInInspector]
        public List<SummonersLeague.Action.Action> actions = new List<Action.Action>();
        [HideInInspector]
        public string DestroyEffectName = "DeathEffect";
        public float DestroyEffectScale = 1;
        [HideInInspector, SyncVar]
        public GameObject targetGO;
        [HideInInspector, SyncVar]
        public uint clientID;
        public AbilityHandler abilityHandler = new AbilityHandler();
        public EffectFlagEnumContainer effects = new EffectFlagEnumContainer();
        [HideInInspector]
        public bool playDeathAnimation = true;
        [SerializeField]
        private string spawnSound = string.Empty;
        [SerializeField]
        private string punchSound = string.Empty;

        private Vector3 lastPos;

        [SyncVar(hook = "OnUpdateIsAlive"), HideInInspector]
        public bool isAlive;
        private CoroutineWrapper updateAnimationWrapper;

        #endregion
        #region Properties


        private SpellData data;
        /// <summary>
        /// The private data field is used only while sdHandler is null, for example before Awake
        /// has run.
        /// </summary>
        public SpellData Data { get { return sdHandler != null ? sdHandler.SData : data; } set { if (sdHandler != null) { sdHandler.SData = value; } else data = value; } }

        /// <summary>
        /// onNewTargetCallback fires only when it has subscribers and the new target is non-null
        /// and differs from the current one, so clearing the target to null is silent.
        /// </summary>
        public Spell Target { get { return _target; } set { var somethingChanged = onNewTargetCallback != null && value != null && value != _target; targetGO = value == null ? null : value.gameObject; _target = value; if (somethingChanged) onNewTargetCallback(value); } }

        public TargettingSystem TargettingSystem { get { return targettingSystem; } }

        /// <summary>
        /// Each component property looks the component up on first use and caches it in its backing
        /// field; Blinker and HealthBar search child objects instead.
        /// </summary>
        public Unit Unit { get { if (_unit == null) General.GetComponent<Unit>(ref _unit, gameObject); return _unit; } protected set { _unit = value; } }
        public Health Health { get { if (_health == null) General.GetComponent<Health>(ref _health, gameObject); return _health; } protected set { _health = value; } }
        public Animator Animator { get { if (_anim == null) General.GetComponent<Animator>(ref _anim, gameObject); return _anim; } protected set { _anim = value; } }
        public SpellEffects Effect { get { if (_effect == null) General.GetComponent<SpellEffects>(ref _effect, gameObject); return _effect; } protected set { _effect = value; } }
        public NavMeshAgent NavMeshAgent { get { if (_nma == null) General.GetComponent<NavMeshAgent>(ref _nma, gameObject); return _nma; } protected set { _nma = value; } }
        public NavMeshObstacle NavMeshObstacle { get { if (_nmo == null) General.GetComponent<NavMeshObstacle>(ref _nmo, gameObject); return _nmo; } protected set { _nmo = value; } }
        public CapsuleCollider Collider { get { if (_collider == null) General.GetComponent<CapsuleCollider>(ref _collider, gameObject); return _collider; } protected set { _collider = value; } }
        public NetworkAnimator NetworkAnimator { get { if (_netAnim == null) General.GetComponent<NetworkAnimator>(ref _netAnim, gameObject); return _netAnim; } protected set { _netAnim = value; } }
        public AnimationEventHandler AnimationEventHandler { get { if (_aeh == null) General.GetComponent<AnimationEventHandler>(ref _aeh, gameObject); return _aeh; } protected set { _aeh = value; } }
        public Blinker Blinker { get { if (_blinker == null) General.GetComponentInChildren<Blinker>(ref _blinker, gameObject); return _blinker; } protected set { _blinker = value; } }
        public DividedHealthBar HealthBar { get { if (_healthbar == null) General.GetComponentInChildren<DividedHealthBar>(ref _healthbar, gameObject, true); return _healthbar; } protected set { _healthbar = value; } }

        /// <summary>
        /// Adding a handler also calls Init on the targetting system, so subscriptions must come
        /// after Awake has created it.
        /// </summary>
        public event GetClosestTarget GetTargetCallback { add { targettingSystem.GetTargetCallback += value; targettingSystem.Init(); } remove { targettingSystem.GetTargetCallback -= value; } }
        public event DestroyGameObject destroyCallback;
        public event UnregisterTauntEffect unregTauntEffectCallback;
        public event NewTarget onNewTargetCallback;
        #endregion

        #region New

        public string SpawnSound { get { return spawnSound; } }
        public string PunchSound { get { return punchSound; } }

        private void Awake()
        {
            // The third callback runs when the spell data changes: it resets max health to the new
            // hp and lets every action react to the new data.
            sdHandler = new SpellDataHandler(AddAction, RemoveAction, () =>
            {
                Health.SetMaxHealth(Data.hp);

                for (int i = 0; i < actions.Count; i++)
                {
                    actions[i].OnSpellDataModified();
                }
            });

            clientID = uint.MaxValue;
            Target = null;
            lastPos = transform.position;
            isAlive = true;

            // Created here rather than in Start so that GetTargetCallback subscriptions made by
            // other components during setup find it ready.
            targettingSystem = new TargettingSystem(this, .2f);
        }

        private void Start()
        {
            abilityHandler.Init(this);

            // The death animation's event can also call DestroySpell, in addition to the timed
            // DestroySpellCR started by OnUpdateIsAlive.
            AnimationEventHandler.DeathCallback += DestroySpell;
            AnimationEventHandler.ActionsCallback += EnableActions;

            // Only enable blinking of the Blinker is enabled. That way we can remove the Blinker if we don't want it to blink.
            if (Blinker.enabled)
            {
                Health.DamageCallback += (int _) =>
                {
                    Blinker.Blink();
                };
            }

            // When health runs out, navigation, targetting and speed updates stop at once, before
            // the isAlive change plays out.
            Health.DeathCallback += (GameObject go) =>
                {
                    DisableNavMeshComponents();
                    TargettingSystem.StopTargetting();
                    StopUpdatingAnimation();
                };

            // Gives each instance a random animator cycle offset between 0 and 1.
            Animator.SetFloat(Hashes.CycleOffset, UnityEngine.Random.Range(0f, 1f));

            // Targetting and speed updates run only on the server; NetworkAnimator carries the
            // resulting animator state to clients.
            if (isServer)
            {
                TargettingSystem.StartTargetting();
                StartUpdatingAnimation();
            }

            // If we play local, disable networked components
            NetworkAnimator.enabled = !ProfileManager.Instance.LocalGame;
            if (ProfileManager.Instance.LocalGame)
            {
                Object_SyncPosition objSyncPos = null;
                if (General.GetComponent<Object_SyncPosition>(ref objSyncPos, gameObject))
                    objSyncPos.enabled = false;

                Object_SyncRotation objSyncRot = null;
                if (General.GetComponent<Object_SyncRotation>(ref objSyncRot, gameObject))
                    objSyncRot.enabled = false;
            }
        }

        private void OnEnable()
        {
            // Goes through the flag checks, so an object re-enabled while Flinched, Frozen or
            // Inactive keeps its actions off.
            EnableActions(true);
        }

        private void OnDisable()
        {
            EnableActions(false);
        }

        private void StartUpdatingAnimation()
        {
            // The wrapper is created on first use, which happens only on the server in Start.
            if (updateAnimationWrapper == null) updateAnimationWrapper = new CoroutineWrapper(this);
            updateAnimationWrapper.Start(UpdateAnimationRoutine(), null, null);
        }

        private void StopUpdatingAnimation()
        {
            updateAnimationWrapper.Stop();
        }

        private IEnumerator UpdateAnimationRoutine()
        {
            while (true)
            {
                UpdateAnimation();
                yield return null;
            }
        }

        private void UpdateAnimation()
        {
            float speed = 0f;

            // Distance moved since the previous frame, not per second: moving 0.05 units in one
            // frame sets Speed to 0.05, and standing still sets 0.
            speed = (transform.position - lastPos).magnitude;
            lastPos = transform.position;

            Animator.SetFloat(Hashes.Speed, speed);
        }

        public void TriggerAnimation(int animationHash)
        {
            // Once BlockAnimations is set, for instance after the death trigger, every later
            // trigger is ignored.
            if (!effects.IsFlagSet(Effects.BlockAnimations)) NetworkAnimator.SetTrigger(animationHash);
        }

        /// <summary>
        /// Has an effect only the first time; later calls while isAlive is false do nothing.
        /// </summary>
        public void KillSpell()
        {
            if (isAlive)
            {
                // Setting through NetworkisAlive makes the hook run locally when hosting and on
                // clients through the sync.
                NetworkisAlive = false;

                // Appended to destroyCallback so that, when DestroySpell fires, the object is
                // deactivated and a destroy effect is requested at the tagged middle point, if
                // DestroyEffectName parses to an effect type.
                destroyCallback += (go) =>
                    {
                        go.SetActive(false);

                        SummonersLeague.Effects.Type type;
                        if (SummonersLeague.Effects.TryGetTypeFromString(out type, DestroyEffectName))
                        {
                            ProfileManager.Instance.playerNet.effectFactory.CallCmdSpawnEffectOnPosition(type, go.transform.position + GetMiddleOfSpell(), DestroyEffectScale);
                        }
                    };
            }
        }

        private void OnUpdateIsAlive(bool alive)
        {
            isAlive = alive;

            if (!alive)
            {
                DisableNavMeshComponents();
                PauseAnimations(false);

                float animationTime = 0f;
                // A frozen creature skips the death animation and is destroyed without waiting.
                if (effects.IsFlagSet(Effects.Frozen))
                {
                    playDeathAnimation = false;
                }

                if (playDeathAnimation)
                {
                    TriggerAnimation(Hashes.Death);
                    effects.SetFlag(Effects.BlockAnimations);

                    // Uses the length of the clip named "death" in any letter case; if none
                    // exists, animationTime stays 0 and destruction is not delayed by a clip.
                    foreach (AnimationClip clip in this.Animator.runtimeAnimatorController.animationClips)
                    {
                        if (string.Compare(clip.name, "death", true) == 0)
                            animationTime = clip.length;
                    }
                }

                StartCoroutine(DestroySpellCR(animationTime));
            }
        }

        public void DestroySpell()
        {
            // With no subscribers, nothing happens and the GameObject stays as it is.
            if (destroyCallback != null)
                destroyCallback(gameObject);
        }

        private IEnumerator DestroySpellCR(float animLength)
        {
            yield return Yielder.WaitForSeconds(animLength);

            DestroySpell();
        }

        public void UnsetTaunt(GameObject taunter = null)
        {
            effects.UnsetFlag(Effects.Taunted);

            // Passes this method itself to the subscribers.
            if (unregTauntEffectCallback != null) unregTauntEffectCallback(UnsetTaunt);
        }

        #region IPointerClickHandler implementation

        // Used for identifiying a click/touch on the gameobject itself
        public void OnPointerDown(PointerEventData eventData)
        {
            targettingSystem.OnPointerDown();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            targettingSystem.OnPointerUp();
        }

        #endregion

        #endregion
        #region Network methods

        [ClientRpc]
        public void RpcSetupAnimationSpeed(float attackSpeed)
        {
            float animationTime = 0f;

            foreach (AnimationClip clip in this.Animator.runtimeAnimatorController.animationClips)
            {
                if (string.Compare(clip.name, "Attack", true) == 0)
                    animationTime = clip.length;
            }

            // Worked case: attackSpeed 2 gives attackTime 0.5 s; with a 1 s "Attack" clip the
            // ratio is 0.5, inverted to 2, so the clip plays twice as fast. If attackTime is at
            // least the clip length, AtkSpd is left unchanged, and attackSpeed 0 gives an infinite
            // attackTime and no change.
            float attackTime = 1f / attackSpeed;

            if (attackTime < animationTime)
            {
                float ratio = attackTime / animationTime;

                ratio = 1f / ratio;

                Animator.SetFloat(Hashes.AtkSpd, ratio);
            }
        }

        [ClientRpc]
        public void RpcSetupSpellData(int spellID)
        {
            // The same spellID must index the same entry in every client's parsed spell list.
            Data = ProfileManager.Instance.xmlParser.Spells[spellID];
        }

        #endregion

        #region Generated Code
        public bool NetworkisAlive
        {
            get { return isAlive; }
            set
            {
                // When a local client is active on this host, the hook is called directly here,
                // and the guard stops it from re-entering.
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    OnUpdateIsAlive(value);
                    syncVarHookGuard = false;
                }
                // Stores the value and marks this sync variable dirty with its bit mask so it is
                // sent to clients.
                SetSyncVar(value, ref isAlive, 4u);
            }
        }
        #endregion
        
        #region Methods
            
        private void AddAction(Data action)
        {
            // Skips an action whose type matches this spell's own Data.
            if (this.Data == action.type)
                return;
                
            ProfileManager.Instance.playerNet.creatureFactory.AddAction(this, action);
        }

        private void RemoveAction(Data actionData)
        {
            Action.Action remove = null;

            // Stops at the first match, either a top-level action of the same type or a grouped
            // action inside an ActionGroup.
            for (int i = 0; i < actions.Count; i++)
            {
                if (actions[i] == actionData.type)
                {
                    remove = actions[i];
                    break;
                }
                else if (actions[i] == SummonersLeague.Action.Type.Group)
                {
                    ActionGroup group = (ActionGroup)actions[i];

                    int? key = null;

                    foreach (KeyValuePair<int, IGroupedAction> action in group)
                    {
                        if (((Action.Action)action.Value).data.type == actionData.type)
                        {
                            key = action.Key;
                            break;
                        }
                    }

                    if (key != null)
                    {
                        // Removes only the grouped entry; the group stays in actions unless this
                        // empties it.
                        group.RemoveAction(key ?? -1);

                        if (group.Count == 0) remove = group; // Remove the entire group if its done
                        break;
                    }
                }
            }

            if (remove != null) actions.Remove(remove);
        }

        private void OnDestroy()
        {
            // Each action gets Exit before the data handler's callbacks are cleared, so no data
            // change reaches an action after it has exited.
            for (int i = 0; i < actions.Count; i++)
            {
                actions[i].Exit();
            }

            if (sdHandler != null) sdHandler.ClearCallbacks();

            abilityHandler.Exit();
        }


        public Vector3 GetMiddleOfSpell()
        {
            // Stays zero when no child carries the DeathEffectSpawn tag.
            Vector3 middleOfObject = Vector3.zero;

            // GetComponentsInChildren includes this object's own transform, and inactive ones, as the
            // destroy handler searches after deactivating the spell.
            List<Transform> childObjects = this.GetComponentsInChildren<Transform>(true).ToList<Transform>();

            // Retrieve the middle of the object by finding a gameobject with a special tag on this spell
            for (int i = 0; i < childObjects.Count; i++)
            {
                // Takes the first tagged transform in the order GetComponentsInChildren returns
                // them.
                if (childObjects[i].CompareTag("DeathEffectSpawn"))
                {
                    middleOfObject = childObjects[i].position;
                    break;
                }
            }

            // We have to subtract our relative (parent) position, because phys.effect uses world position
            return middleOfObject - this.transform.position;
        }

        public void StopNavMeshComponents()
        {
            // Enabling an agent on an inactive object is skipped, which also guards Stop against a
            // deactivated spell.
            if (gameObject.activeSelf)
            {
                // The obstacle is switched off before the agent is turned on, so only one of the
                // two is active at a time.
                NavMeshObstacle.enabled = false;
                NavMeshAgent.enabled = true;

                NavMeshAgent.Stop();
            }
        }

        public void ResumeNavMeshComponents()
        {
            // Dirty fix for when the game is over and clean up was made and we are no longer able to resume NavMeshAgent.
            if (gameObject.activeSelf)
            {
                NavMeshObstacle.enabled = false;
                NavMeshAgent.enabled = true;

                NavMeshAgent.Resume();
            }
        }

        public void DisableNavMeshComponents()
        {
            if (gameObject.activeSelf)
            {
                NavMeshObstacle.enabled = false;
                NavMeshAgent.enabled = false;
                // The collider is also disabled, so a dead creature no longer blocks movement or
                // receives hits through it.
                Collider.enabled = false;
            }
        }

        /// <summary>
        /// Checks flinch/freeze/inactive first.
        /// </summary>
        public void EnableActions(bool enableActions)
        {
            EnableActions(enableActions, true);
        }

        public void EnableActions(bool enableActions, bool applyToAbilities)
        {
            // Only enabling is gated: disabling always applies. For example, EnableActions(true)
            // on a Frozen creature leaves its actions and abilities as they were.
            if (enableActions == true)
            {
                if (effects.IsFlagSet(Effects.Flinched))
                    return;
                if (effects.IsFlagSet(Effects.Frozen))
                    return;
                if (effects.IsFlagSet(Effects.Inactive))
                    return;
            }

            for (int i = 0; i < actions.Count; i++)
            {
                // Applies to top-level actions only; an ActionGroup handles its own members.
                actions[i].Active = enableActions;
            }

            if (applyToAbilities)
            {
                if (enableActions)
                    abilityHandler.Enable();
                else
                    abilityHandler.Disable();
            }
        }

        public void PauseAnimations(bool pauseAnimations)
        {
            // Passing false re-enables the Animator; OnUpdateIsAlive does this so the death clip
            // can play even if animations were paused.
            this.Animator.enabled = !pauseAnimations;
        }

        #endregion


        /// <summary>
        /// Callback the targetting system uses to pick a target GameObject for a spell, filtered by
        /// the given predicate.
        /// </summary>
        public delegate UnityEngine.GameObject GetClosestTarget(Spell spell, UnitManager.IsAppropriateTarget<Spell> isAppropriateTarget);
        public delegate void NewTarget(Spell target);
        public delegate void DestroyGameObject(GameObject ob);
        public delegate void UnregisterTauntEffect(Health.OnDeath func);
        /// <summary>
        /// Bit flags combined in EffectFlagEnumContainer; every value is a distinct power of two,
        /// so any set of them can be held at once.
        /// </summary>
        public enum Effects
        {
            None = 0,
            Taunted = 1,
            TauntImmune = 2,
            ManualTarget = 4,
            Flinched = 8,
            Attacking = 16,
            RockArmor = 32,
            Taunter = 64,
            Frozen = 128,
            BlockAnimations = 256, // Prevents any animation from being started
            Stealthed = 512, //Number 512 reserved for HiddenBlocking. Should not be used for anything else than a regular hidden ability.
            Inactive = 1024,
        }
    }
}
