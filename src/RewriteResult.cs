namespace Mob
{
    /// <summary>
    /// リネーム・削除の結果を伝えるためのデータ構造
    /// </summary>
    internal class RewriteResult
    {

        /// <summary> 適用された件数（リネーム数、または削除行数） </summary>
        public int HitCount { get; set; }

        /// <summary> 変更前の名前 </summary>
        public string OldName { get; set; } = "";

        /// <summary> 変更後の名前 </summary>
        public string NewName { get; set; } = "";
    }
}
