using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague
{
    /// <summary>
    /// Flies projectiles at units, the attacks' (AttackAction.SpawnProjectileCallback) and the
    /// supports'. A projectile moves at speed toward the middle of its target and acts on arrival,
    /// showing the effect named as its type plus "HitEffect" if there is one; one whose target is
    /// gone vanishes. A type's prefab is the one in projectilePrefabs named as the Projectiles.Type,
    /// pooled; a type without a prefab flies unseen.
    /// </summary>
    public class ProjectileFactory : MonoBehaviour
    {
        [SerializeField]
        protected List<GameObject> projectilePrefabs = new List<GameObject>();
        [SerializeField]
        protected float speed = 10f;

        private EffectFactory effectFactory;
        private Dictionary<Projectiles.Type, ObjectPooling> pools = new Dictionary<Projectiles.Type, ObjectPooling>();

        private void Awake()
        {
            effectFactory = GetComponent<EffectFactory>();
        }

        /// <summary>
        /// An attack's projectile: on arrival it deals the damage to the target (negative heals,
        /// and never misses) and calls the attack back with the object hit.
        /// </summary>
        public void SpawnProjectile(Projectiles.Type type, uint targetID, Vector3 position, float damage, bool ignoreEvasion, System.Action<GameObject> hitCallback)
        {
            Spell target = UnitManager.GetAllUnits().Find(unit => unit.netId.Value == targetID);
            Launch(type, position, target, (Spell hit) =>
            {
                Health.Damage dmg = new Health.Damage();
                dmg.damage = Mathf.RoundToInt(damage);
                if (ignoreEvasion || damage < 0)
                    dmg.modifiers.SetFlag(Health.Damage.Modifier.IgnoreEvasion);
                hit.Health.DoDamage(dmg);
                hitCallback(hit.gameObject);
            });
        }

        public void Launch(Projectiles.Type type, Vector3 position, Spell target, System.Action<Spell> arrivalCallback)
        {
            if (target == null)
                return;

            ObjectPooling pool;
            if (!pools.TryGetValue(type, out pool))
            {
                GameObject prefab = projectilePrefabs.Find(projectile => projectile.name == type.ToString());
                pool = prefab != null ? new ObjectPooling(prefab, original => Instantiate(original)) : null;
                pools[type] = pool;
            }
            GameObject go = pool != null ? pool.GetObject() : null;
            if (go != null)
            {
                go.transform.position = position;
                go.SetActive(true);
            }
            StartCoroutine(Fly(type, pool, go, position, target, target.GetMiddleOfSpell(), arrivalCallback));
        }

        private IEnumerator Fly(Projectiles.Type type, ObjectPooling pool, GameObject projectile, Vector3 position, Spell target, Vector3 middle, System.Action<Spell> arrivalCallback)
        {
            while (target != null && target.gameObject.activeInHierarchy)
            {
                Vector3 destination = target.transform.position + middle;
                position = Vector3.MoveTowards(position, destination, speed * GameManager.gameSpeed * Time.deltaTime);
                if (position == destination)
                {
                    arrivalCallback(target);
                    Effects.Type effect;
                    if (effectFactory != null && Effects.TryGetTypeFromString(out effect, type + "HitEffect"))
                        effectFactory.CmdSpawnEffectOnPosition(effect, destination, 1f);
                    break;
                }
                if (projectile != null)
                {
                    projectile.transform.position = position;
                    projectile.transform.LookAt(destination);
                }
                yield return null;
            }
            if (projectile != null)
                pool.ReturnObjectToPool(projectile);
        }
    }
}
