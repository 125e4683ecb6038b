/*
 * Names the group a score falls in among sorted score thresholds: with 10, 20 and 30, a score of
 * 25 is in "20-30", 5 in "0-10" and 35 in "30-".
 */
using System.Collections.Generic;
using System.Linq;

namespace HyperCasual.User
{
    public static class ScoreGroupExtensions
    {
        public static string GetGroupName(this List<int> scoreGroups, int score)
        {
            var lower = scoreGroups.LastOrDefault(g => g <= score);
            var upper = scoreGroups.FirstOrDefault(g => g > score);
            return upper == 0 ? $"{lower}-" : $"{lower}-{upper}";
        }
    }
}
