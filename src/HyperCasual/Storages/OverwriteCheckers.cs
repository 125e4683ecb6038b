/*
 * The default checkers of AutoOverwriteValueStore: numbers are replaced by larger ones, strings by
 * different ones.
 */
namespace HyperCasual.Storages
{
    public static class OverwriteCheckers
    {
        /// <summary>
        /// Equal values keep the stored one: with 10 stored, a passed 10 is not written, while 11
        /// is.
        /// </summary>
        public static readonly OverwriteChecker<int> IntGreater = new WithFuncOverwriteChcker<int>((onStorage, passed) => passed > onStorage);
        public static readonly OverwriteChecker<long> LongGreater = new WithFuncOverwriteChcker<long>((onStorage, passed) => passed > onStorage);
        /// <summary>
        /// A passed NaN never compares greater, so it never replaces a stored float.
        /// </summary>
        public static readonly OverwriteChecker<float> FloatGreater = new WithFuncOverwriteChcker<float>((onStorage, passed) => passed > onStorage);
        public static readonly OverwriteChecker<double> DoubleGreater = new WithFuncOverwriteChcker<double>((onStorage, passed) => passed > onStorage);
        /// <summary>
        /// String != compares contents, so any change, including to or from null, replaces the
        /// stored value.
        /// </summary>
        public static readonly OverwriteChecker<string> StringNotSame = new WithFuncOverwriteChcker<string>((onStorage, passed) => passed != onStorage);
    }
}
