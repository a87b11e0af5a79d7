/*
 * Older direct movement. Each Act first turns the spell towards its target, and once the spell
 * faces it within the margin, steps straight at it. Act returns false when the target is within
 * 0.1 units.
 */
using System;
using UnityEngine;

namespace SummonersLeague.Action
{
    [Obsolete("Use NavMeshMovement instead")]
    public class Movement : Action
    {
        private Vector3 startForward;

        private bool rotating;
        private float rot;
        private float scale = 5.0f;
        private float rotMargin = 0.01f;

        private float minDistance = 0.1f;

        public Movement(Data data) : base(Type.Movement, data) {}

        public override bool Act()
        {
            // Get direction to target
            Vector3 direction = self.Target.transform.position - self.transform.position;

            if (direction.magnitude <= minDistance)
            {
                return false;
            }
            direction = direction.normalized;

            // Rotate towards target
            float dot = Vector3.Dot(self.transform.forward, direction);
            // A rotMargin of 0.01 means a dot of at least 0.99, roughly 8 degrees, counts as
            // facing the target.
            if (dot >= 1f - rotMargin)
            {
                // Towards target
                if (rotating)
                {
                    rotating = false;
                }
            }
            else
            {
                // Facing away from target
                if (!rotating)
                {
                    rotating = true;
                    startForward = self.transform.forward;
                    rot = 0f;
                }
            }

            if (rotating)
            {
                rot += Time.deltaTime;
                // Slerp clamps its factor, so with scale 5 the turn from startForward completes
                // after 0.2 seconds of summed delta time.
                Vector3 newDir = Vector3.Slerp(startForward, direction, rot * scale);
                self.transform.LookAt(self.transform.position + newDir);
            }
            else
            {
                // The spell moves only while not rotating, by movespd scaled by frame time and
                // gameSpeed.
                self.transform.position += direction * (self.Data.movespd * Time.deltaTime * GameManager.gameSpeed);
            }
            return true;
        }
    }
}
