/*
 * Moves a spell to its target with a NavMeshAgent. Once the target is within attack range, melee
 * units swap to a NavMeshObstacle, so other agents route around them while they fight. Act repaths
 * on navmeshTimer, turns towards the target while stopped, and returns to the agent when the
 * target leaves range. A unit that barely moves for stationaryTime while out of range aims its
 * next repath at a side step. Each unit draws its own area costs and avoidance priority, so routes
 * and yielding differ between units.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using SummonersLeague.Utils;

namespace SummonersLeague.Action
{
	public class NavMeshMovement : Action
	{
        private Timer navmeshTimer;
        private float navmeshTime = 1f;

        private NavMeshAgent nmAgent;
        private NavMeshObstacle nmObstacle;

        private Dictionary<int, float> areaCosts = new Dictionary<int, float>();

        // avoidance
        private float rotationSlerp;
        private bool rotating;

        private Vector3 lastPos = Vector3.zero;
        private bool ranged;

        private bool inRange;

        // stationary
        private Timer stationaryTimer;
        private float stationaryTime = 2f;
        private float stationaryDelta = 0.005f;
        
        public NavMeshMovement(Data data) : base(Type.NavMeshMovement, data) {}

        public override void Init(ref Spell self)
        {
            base.Init(ref self);

            navmeshTimer = new Timer(navmeshTime);
            stationaryTimer = new Timer(stationaryTime);

            // disable obstacle
            nmObstacle = self.GetComponent<NavMeshObstacle>();
            nmObstacle.enabled = false;

            // enable agent
            nmAgent = self.GetComponent<NavMeshAgent>();
            nmAgent.enabled = true;

            UpdateSpeed();
            GenerateAreaCosts();

            // A new target restarts the turn and calls ActNow, so Act runs without waiting out the
            // current interval.
            self.onNewTargetCallback += (Spell target) =>
            {
                rotating = true;
                rotationSlerp = 0f;

                // force an Act() immediately
                ActNow();
            };

            if (!ranged)
            {
                // Random.Range with ints excludes the maximum, so melee units get 1 to 79 and
                // ranged ones 80 to 99; a lower value is the more important agent in avoidance.
                nmAgent.avoidancePriority = Random.Range(1, 80);
            }
            else
            {
                nmAgent.avoidancePriority = Random.Range(80, 100);
            }
        }

        public override bool Act()
        {
            // The agent is fetched only after base.Init has activated the coroutine, so this guard
            // covers an Act call before then.
            if (nmAgent == null)
            {
                return false;
            }

            if (self.Target == null)
            {
                SwitchToObstacle();
                lastPos = self.transform.position;
                return false;
            }

            UpdatePathToTarget();

            inRange = General.InRange(self, self.Target, self.Data.atkrng);
            if (inRange)
            {
                if (nmAgent.enabled)
                {
                    // On reaching range, the first tick stops the agent and swaps to the obstacle;
                    // later in-range ticks turn towards the target instead.
                    SwitchToObstacle();
                }
                else
                {
                    RotateTowardsTarget();
                }
            }
            else
            {
                if(!nmAgent.enabled)
                {
                    SwitchToAgent();
                }
            }

            lastPos = self.transform.position;
            
            return true;
        }

        protected override void OnDisable()
        {
            // A deactivated action, e.g. after death, leaves the spell as a static obstacle.
            nmAgent.enabled = false;
            nmObstacle.enabled = true;
        }

        public override void OnSpellDataModified()
        {
            if(nmAgent == null)
            {
                return;
            }
            UpdateSpeed();
        }

        protected void UpdateSpeed()
        {
            // E.g. movespd 3, MovespdScale 1.5 and gameSpeed 1 give an agent speed of 4.5.
            nmAgent.speed = self.Data.movespd * self.Data.MovespdScale * GameManager.gameSpeed;
        }

        private void GenerateAreaCosts()
        {
            // Each cost is drawn once per unit from 1 to 3, so units weigh the three walkable
            // areas differently.
            areaCosts[NavMesh.GetAreaFromName("Walkable 1")] = Random.Range(1f, 3f);
            areaCosts[NavMesh.GetAreaFromName("Walkable 2")] = Random.Range(1f, 3f);
            areaCosts[NavMesh.GetAreaFromName("Walkable 3")] = Random.Range(1f, 3f);
        }

        private void SetAreaCosts()
        {
            foreach(KeyValuePair<int, float> kvp in areaCosts)
            {
                nmAgent.SetAreaCost(kvp.Key, kvp.Value);
            }
            // Clearing the path lets the next SetDestination plan with these costs.
            nmAgent.ResetPath();
        }

        private Vector3 GetAvoidanceVector()
        {
            Vector3 avoidanceVector = self.transform.forward;
            Vector3 perpVector = self.transform.right;

            // The dot with -forward is negative when the position's z is positive; those units
            // step to their left, and the rest step to their right.
            if (Vector3.Dot(self.transform.position.normalized, -Vector3.forward) < 0)
            {
                perpVector = -perpVector;
            }

            // The result is the forward unit vector plus twice the side vector, about 2.24 units
            // long and aimed mostly sideways.
            avoidanceVector += perpVector * 2f;
            return avoidanceVector;
        }

        private void SwitchToAgent()
        {
            nmObstacle.enabled = false;
            nmAgent.enabled = true;

            // unlocks navmesh agent
            nmAgent.Resume();

            SetAreaCosts();
        }

        private void SwitchToObstacle()
        {
            nmObstacle.enabled = false;
            nmAgent.enabled = true;

            // The agent is enabled first because Stop needs an active agent; ranged units stay a
            // stopped agent rather than an obstacle.
            nmAgent.Stop();

            if(!ranged)
            {
                nmAgent.enabled = false;
                nmObstacle.enabled = true;
            }

            rotationSlerp = 0f;
            rotating = true;
        }

        private void RotateTowardsTarget()
        {
            if(rotating)
            {
                rotationSlerp += Time.deltaTime;
                if(rotationSlerp > 1f)
                {
                    rotationSlerp = 1f;
                    rotating = false;
                }
                // The factor grows with summed delta time and is applied from the current rotation
                // on each call, so the turn closes quickly and stops once the factor reaches 1.
                self.transform.rotation = Quaternion.Slerp(self.transform.rotation, Quaternion.LookRotation(self.Target.transform.position - self.transform.position), rotationSlerp);
            }
        }

        private bool IsStationary()
        {
            bool isStationary = false;

            if(!inRange)
            {
                if (!stationaryTimer.HasTimePassed())
                {
                    // Movement of at most 0.005 units since the last Act advances the stationary
                    // timer; any larger step resets it.
                    if ((lastPos - self.transform.position).magnitude <= stationaryDelta)
                    {
                        // has been stationary for at least the stationary timer
                        if (stationaryTimer.UpdateAndCheckTimer(false))
                        {
                            isStationary = true;
                        }
                    }
                    else
                    {
                        stationaryTimer.ResetTimer();
                    }
                }
                else
                {
                    // Once the timer has passed, the unit counts as stationary until a reset,
                    // which happens on entering range or after a side step.
                    isStationary = true;
                }
            }
            else
            {
                stationaryTimer.ResetTimer();
            }
            return isStationary;
        }

        private void UpdatePathToTarget()
        {
            bool isStationary = IsStationary();

            // navmesh pathfinding update
            if (nmAgent.enabled && navmeshTimer.UpdateAndCheckTimer(true))
            {
                if (isStationary)
                {
                    // A stuck unit aims at a point beside and ahead of itself instead of the
                    // target, and the stationary timer restarts for a fresh window.
                    nmAgent.SetDestination(self.transform.position + GetAvoidanceVector());
                    navmeshTimer.UpdateTimer(-2f);
                    stationaryTimer.ResetTimer();
                }
                else
                {
                    nmAgent.SetDestination(self.Target.transform.position);
                }
            }
        }
    }
}
