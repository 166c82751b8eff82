using System.Collections.Generic;

namespace Raldatro.Drawing
{
    /// <summary>
    /// Property names of a tween's target and the values they run to.
    /// </summary>
    public class TweenPairs : Dictionary<string, float>
    {
    }
}
