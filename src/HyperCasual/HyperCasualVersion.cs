/*
 * Compares dotted Unity version strings part by part. Parts that are both integers compare as
 * numbers, and parts like 9f2 compare by leading number, then letter, then trailing number (a
 * missing one counts as 0). The class also holds the kit version and a Unity version range as
 * constants.
 */
using System.Text.RegularExpressions;
using UnityEngine;


namespace HyperCasual
{
    /// <summary>
    /// Hyper Casual Kit のバージョン情報
    /// </summary>
    public class HyperCasualVersion
    {
        public const string Version = "1.4.6";
        public const string MinUnityVersion = "2018.1";
        public const string MaxUnityVersion = "2018.1.9f2";

        /// <summary>
        /// Unityバージョンを比較する
        /// </summary>
        /// <param name="larger">大きいほうのバージョン情報</param>
        /// <param name="smaller">小さいほうのバージョン情報</param>
        /// <returns>largerの方が大きい場合は正。largerの方が小さい場合は負、同じ場合は0</returns>
        public static int CompareUnityVersions(string larger, string smaller)
        {
            string[] unityVersion = larger.Split('.');
            string[] minVersion = smaller.Split('.');
            for (int i = 0; i < unityVersion.Length; i++)
            {
                // When smaller runs out of parts first, larger counts as newer, so "2018.1.9f2"
                // against "2018.1" gives 1.
                if (minVersion.Length <= i)
                {
                    return 1;
                }
                // Lowercasing lets "9F2" and "9f2" compare equal.
                var u = unityVersion[i].ToLower();
                var m = minVersion[i].ToLower();
                if (u == m)
                {
                    continue;
                }
                int uv, mv;
                // とりあえず整数化できるなら、そっちで比較する
                if (int.TryParse(u, out uv) && int.TryParse(m, out mv))
                {
                    return uv.CompareTo(mv);
                }

                // p1, p2, f1, b2 などになっている場合
                // 1つ目の数値、文字列、2つ目の数値で比較する
                var reg = new Regex(@"(?<n1>[0-9]+)(?<s>[a-z]*)(?<n2>[0-9]*)");

                // For "9f2" against "9f1", n1 is 9 and 9 and s is f and f, while n2 is 2 and 1, so
                // the result is 2.CompareTo(1), which is positive.
                var um = reg.Match(u);
                var mm = reg.Match(m);

                int.TryParse(um.Groups["n1"].Value, out uv);
                int.TryParse(mm.Groups["n1"].Value, out mv);
                if (uv != mv)
                {
                    return uv.CompareTo(mv);
                }

                u = um.Groups["s"].Value;
                m = mm.Groups["s"].Value;
                if (u != m)
                {
                    // Letters compare as strings, so with equal leading numbers b sorts before f
                    // and f sorts before p.
                    return u.CompareTo(m);
                }

                int.TryParse(um.Groups["n2"].Value, out uv);
                int.TryParse(mm.Groups["n2"].Value, out mv);
                if (uv != mv)
                {
                    return uv.CompareTo(mv);
                }
            }
            // Reached when every part of larger matched the same part of smaller; when smaller has
            // more parts, larger counts as older, so "2018.1" against "2018.1.9f2" gives -1.
            return unityVersion.Length < minVersion.Length ? -1 : 0;
        }
    }
}
