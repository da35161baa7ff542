// Stand-in for the TapTap SDK's achievements (TapTap.Achievement): records what the player reached.
using System.Collections.Generic;

namespace TapTap.Achievement
{
    public static class TapAchievement
    {
        public static readonly HashSet<string> Reached = new HashSet<string>();

        public static void Reach(string displayId) => Reached.Add(displayId);
    }
}
