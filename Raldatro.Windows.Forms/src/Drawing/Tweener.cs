using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace Raldatro.Drawing
{
    /// <summary>
    /// Runs the properties of a target from their current values to the values of its pairs over
    /// a duration, after a delay; a chained tweener runs once this one ends, unless stopped first.
    /// </summary>
    public class Tweener
    {
        public delegate float ease(float t, float b, float c, float d);

        private static readonly List<Tweener> running = new List<Tweener>();
        private static Timer timer;

        public Tweener chainedTweener;
        public bool stop;

        private readonly object target;
        private readonly TweenPairs pairs;
        private readonly ease easing;
        private readonly int duration;
        private readonly int delay;
        private Dictionary<PropertyInfo, float> from;
        private DateTime start;
        private bool done;

        public Tweener(object target, TweenPairs pairs, ease easing, int duration, int delay, Tweener chainedTweener)
        {
            this.target = target;
            this.pairs = pairs;
            this.easing = easing;
            this.duration = duration;
            this.delay = delay;
            this.chainedTweener = chainedTweener;
        }

        public static float easeOutQuad(float t, float b, float c, float d)
        {
            t /= d;
            return -c * t * (t - 2) + b;
        }

        public static void add(Tweener tweener)
        {
            running.Add(tweener);
            if (timer == null)
            {
                timer = new Timer { Interval = 15 };
                timer.Tick += delegate { tick(); };
            }
            timer.Start();
        }

        private static void tick()
        {
            DateTime now = DateTime.Now;
            running.RemoveAll(t => t.update(now));
            if (running.Count == 0)
                timer.Stop();
        }

        private bool update(DateTime now)
        {
            if (stop)
                return true;

            if (!done)
            {
                if (start == default(DateTime))
                    start = now;

                float elapsed = (float)(now - start).TotalMilliseconds - delay;
                if (elapsed < 0)
                    return false;

                if (from == null)
                {
                    from = new Dictionary<PropertyInfo, float>();
                    foreach (string name in pairs.Keys)
                    {
                        PropertyInfo property = target.GetType().GetProperty(name);
                        from[property] = Convert.ToSingle(property.GetValue(target, null));
                    }
                }

                foreach (KeyValuePair<PropertyInfo, float> item in from)
                {
                    float end = pairs[item.Key.Name];
                    float value = elapsed >= duration ? end : easing(elapsed, item.Value, end - item.Value, duration);
                    item.Key.SetValue(target, Convert.ChangeType(value, item.Key.PropertyType), null);
                }

                if (elapsed < duration)
                    return false;
                done = true;
            }

            return chainedTweener == null || chainedTweener.update(now);
        }
    }
}
