namespace Mob.Helpers
{
    /// <summary>
    /// 起動時と 5 秒ごとのメモリ情報の記憶場所。
    /// </summary>
    public static class AppConfig
    {
        public static long TotalMemoryBytes { get; set; }

        public static long UsedMemoryBytes { get; set; }

        private static double? usageRate;

        /// <summary>
        /// 最初の計測までは記憶した値から求める。
        /// </summary>
        public static double UsageRate
        {
            get { return usageRate ?? (TotalMemoryBytes > 0 ? (double)UsedMemoryBytes / TotalMemoryBytes : 0); }
            set { usageRate = value; }
        }

        // CheckMemoryUsage のオレンジ表示と同じしきい値
        public static bool IsMemoryWarning => UsageRate >= 0.8;
    }
}
