// Stand-in for DOTween (Demigiant): DOMove / DOLookAt / DOPath tweens stepped on the engine's frame loop, moving the Transform.
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// DOTween's AxisConstraint also has W = 16, which this stub leaves out.
    /// </summary>
    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8,
    }

    public enum PathMode
    {
        Ignore,
        Full3D,
        TopDown2D,
        Sidescroller2D,
    }

    public enum PathType
    {
        Linear,
        CatmullRom,
    }

    /// <summary>
    /// A tween here cannot be paused, killed or restarted once made; it runs until it ends or its
    /// target is destroyed, whereas DOTween lets any tween be paused or killed early.
    /// </summary>
    public abstract class Tween
    {
        internal TweenCallback onComplete;
        internal TweenCallback<int> onWaypointChange;
    }

    /// Starts on the next frame (start values are read then), advances by Time.deltaTime with DOTween's default ease
    /// (OutQuad), and is dropped silently when its target is destroyed.
    public abstract class Tweener : Tween
    {
        internal Tweener(Transform target, float duration)
        {
            bool started = false;
            float elapsed = 0;
            PlayerLoopHelper.AddAction(() =>
            {
                if (!target)
                {
                    return false;
                }
                if (!started)
                {
                    started = true;
                    Begin(target);
                }
                elapsed += Time.deltaTime;
                float t = duration <= 0 || elapsed >= duration ? 1f : elapsed / duration;
                Apply(target, 1 - (1 - t) * (1 - t));
                if (t < 1)
                {
                    return true;
                }
                onComplete?.Invoke();
                return false;
            });
        }

        internal abstract void Begin(Transform target);

        internal abstract void Apply(Transform target, float eased);
    }

    sealed class MoveTweener : Tweener
    {
        readonly Vector3 end;
        readonly bool snapping;
        Vector3 start;

        internal MoveTweener(Transform target, Vector3 end, float duration, bool snapping) : base(target, duration)
        {
            this.end = end;
            this.snapping = snapping;
        }

        internal override void Begin(Transform target) => start = target.position;

        internal override void Apply(Transform target, float eased)
        {
            var p = start + (end - start) * eased;
            target.position = snapping ? new Vector3(MathF.Round(p.x), MathF.Round(p.y), MathF.Round(p.z)) : p;
        }
    }

    sealed class LookAtTweener : Tweener
    {
        readonly Vector3 towards;
        readonly AxisConstraint axis;
        Vector3 start, delta;

        internal LookAtTweener(Transform target, Vector3 towards, float duration, AxisConstraint axis) : base(target, duration)
        {
            this.towards = towards;
            this.axis = axis;
        }

        /// Euler angles of the look direction (no roll); with an axis constraint only that axis turns. Turns take the short way.
        internal override void Begin(Transform target)
        {
            start = target.rotation.eulerAngles;
            var d = towards - target.position;
            var goal = new Vector3(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg, MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
            delta = new Vector3(axis is AxisConstraint.None or AxisConstraint.X ? Turn(start.x, goal.x) : 0,
                axis is AxisConstraint.None or AxisConstraint.Y ? Turn(start.y, goal.y) : 0,
                axis == AxisConstraint.None ? Turn(start.z, goal.z) : 0);
        }

        static float Turn(float from, float to) => ((to - from) % 360 + 540) % 360 - 180;

        internal override void Apply(Transform target, float eased) => target.rotation = Quaternion.Euler(start + delta * eased);
    }

    /// Goes through the start position and the waypoints (the first waypoint is dropped when it is the start position) at
    /// constant speed; CatmullRom curves are sampled with resolution points per segment. OnWaypointChange gets the index
    /// of each point passed (0 at the start).
    sealed class PathTweener : Tweener
    {
        readonly Vector3[] waypoints;
        readonly PathType type;
        readonly int resolution;
        readonly List<Vector3> samples = new List<Vector3>();
        readonly List<float> lengths = new List<float>();
        readonly List<float> stops = new List<float>();
        int passed = -1;

        internal PathTweener(Transform target, Vector3[] waypoints, float duration, PathType type, int resolution) : base(target, duration)
        {
            this.waypoints = waypoints;
            this.type = type;
            this.resolution = Math.Max(1, resolution);
        }

        internal override void Begin(Transform target)
        {
            var points = new List<Vector3> { target.position };
            for (int i = 0; i < waypoints.Length; i++)
            {
                if (i > 0 || Vector3.Distance(waypoints[0], target.position) > 1e-3f)
                {
                    points.Add(waypoints[i]);
                }
            }
            samples.Add(points[0]);
            lengths.Add(0);
            stops.Add(0);
            for (int i = 0; i + 1 < points.Count; i++)
            {
                int steps = type == PathType.CatmullRom ? resolution : 1;
                for (int s = 1; s <= steps; s++)
                {
                    var p = type == PathType.CatmullRom && s < steps
                        ? CatmullRom(points[Math.Max(i - 1, 0)], points[i], points[i + 1], points[Math.Min(i + 2, points.Count - 1)], (float)s / steps)
                        : points[i + 1];
                    lengths.Add(lengths[^1] + Vector3.Distance(samples[^1], p));
                    samples.Add(p);
                }
                stops.Add(lengths[^1]);
            }
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) =>
            (p1 * 2 + (p2 - p0) * t + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (t * t) + (p1 * 3 - p0 - p2 * 3 + p3) * (t * t * t)) * 0.5f;

        internal override void Apply(Transform target, float eased)
        {
            float at = lengths[^1] * eased;
            int k = 1;
            while (k < samples.Count - 1 && lengths[k] < at)
            {
                k++;
            }
            if (samples.Count > 1)
            {
                float span = lengths[k] - lengths[k - 1];
                target.position = Vector3.Lerp(samples[k - 1], samples[k], span > 0 ? (at - lengths[k - 1]) / span : 1);
            }
            while (passed + 1 < stops.Count && stops[passed + 1] <= at)
            {
                passed++;
                onWaypointChange?.Invoke(passed);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new MoveTweener(target, endValue, duration, snapping);

        /// <summary>
        /// up is ignored and the goal rotation never rolls, whereas DOTween uses up as the up
        /// vector of the look rotation.
        /// </summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null) =>
            new LookAtTweener(target, towards, duration, axisConstraint);

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D,
            int resolution = 10, Color? gizmoColor = null) => new PathTweener(target, path, duration, pathType, resolution);
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
        {
            t.onWaypointChange = action;
            return t;
        }
    }
}
