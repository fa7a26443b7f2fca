#region ShortcutExtensions_Pro (Inside DOTween.Pro folder)

namespace DG.Tweening
{
    /// <summary>
    /// Methods that extend Transform and Rigidbody instances, allowing to directly create spiral tweens
    /// from them.
    /// </summary>
    public static class DOTweenProShortcuts
    {
        // ===================================================================================
        // METHODS ---------------------------------------------------------------------------

        static DOTweenProShortcuts() { new DG.Tweening.Plugins.SpiralPlugin(); } // Preload plugin

        #region Transform

        /// <summary>Tweens a Transform's localPosition in a spiral shape</summary>
        /// <param name="duration">The duration of the tween</param>
        /// <param name="axis">The axis around which to move along (default and when zero: Vector3.forward)</param>
        /// <param name="mode">The spiral mode</param>
        /// <param name="speed">The lower this number the slower it will be and the more spaced out will appear the points (zero is treated as 1)</param>
        /// <param name="frequency">The speed at which it spirals (shortens/stretches the spiral arms)</param>
        /// <param name="depth">Elongates or shortens the spiral lengthwise</param>
        /// <param name="snapping">If TRUE won't tween fractional indexes but will keep jumping from one to the next</param>
        public static DG.Tweening.Tweener DOSpiral(
            this UnityEngine.Transform target, float duration, UnityEngine.Vector3? axis = null, SpiralMode mode = SpiralMode.Expand,
            float speed = 1, float frequency = 10, float depth = 0, bool snapping = false
        ){
            // Mathf.Approximately also catches values very near zero, not only exact zero; those
            // become 1 before reaching the plugin.
            if (UnityEngine.Mathf.Approximately(speed, 0)) speed = 1;
            // A zero axis gives no direction to spiral around, so it falls back to forward. The
            // cast below relies on this line having replaced null.
            if (axis == null || axis == UnityEngine.Vector3.zero) axis = UnityEngine.Vector3.forward;
            // The end value passed here is the spiral axis, not a destination position. SetTarget
            // lets the tween be found or killed through the transform.
            var t = DOTween.To(DG.Tweening.Plugins.SpiralPlugin.Get(), () => target.localPosition, x => target.localPosition = x, (UnityEngine.Vector3)axis, duration)
                .SetTarget(target);
            // These options are written right after creation, before DOTween first updates the
            // tween, so the plugin sees them from the start.
            t.plugOptions.mode = mode;
            t.plugOptions.speed = speed;
            t.plugOptions.frequency = frequency;
            t.plugOptions.depth = depth;
            t.plugOptions.snapping = snapping;
            return t;
        }

        #endregion

        #region Rigidbody

        /// <summary>Tweens a Rigidbody's position in a spiral shape.
        /// Also stores the Rigidbody as the tween's target so it can be used for filtered operations
        /// </summary>
        /// <param name="duration">The duration of the tween</param>
        /// <param name="axis">The axis around which to move along (default and when zero: Vector3.forward)</param>
        /// <param name="mode">The spiral mode</param>
        /// <param name="speed">The lower this number the slower it will be and the more spaced out will appear the points (zero is treated as 1)</param>
        /// <param name="frequency">The speed at which it spirals (shortens/stretches the spiral arms)</param>
        /// <param name="depth">Elongates or shortens the spiral lengthwise</param>
        /// <param name="snapping">If TRUE won't tween fractional indexes but will keep jumping from one to the next</param>
        public static DG.Tweening.Tweener DOSpiral(
            this UnityEngine.Rigidbody target, float duration, UnityEngine.Vector3? axis = null, SpiralMode mode = SpiralMode.Expand,
            float speed = 1, float frequency = 10, float depth = 0, bool snapping = false
        ){
            // Same zero-speed rule as the Transform overload; keep both in step.
            if (UnityEngine.Mathf.Approximately(speed, 0)) speed = 1;
            if (axis == null || axis == UnityEngine.Vector3.zero) axis = UnityEngine.Vector3.forward;
            // Reads use position, but writes go through MovePosition, so the body is moved by the
            // physics engine rather than teleported.
            var t = DOTween.To(DG.Tweening.Plugins.SpiralPlugin.Get(), () => target.position, target.MovePosition, (UnityEngine.Vector3)axis, duration)
                .SetTarget(target);
            t.plugOptions.mode = mode;
            t.plugOptions.speed = speed;
            t.plugOptions.frequency = frequency;
            t.plugOptions.depth = depth;
            t.plugOptions.snapping = snapping;
            return t;
        }

        #endregion
    }
}

#endregion
