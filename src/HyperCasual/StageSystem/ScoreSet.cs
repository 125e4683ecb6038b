/*
 * Holds one stage's play statistics as a serializable record of counts and scores.
 */
using System;

namespace HyperCasual.StageSystem
{
    [Serializable]
    public class ScoreSet
    {
        /// <summary>プレイ回数</summary>
        public int playCount;

        /// <summary>クリア回数</summary>
        public int clearCount;

        /// <summary>最後のスコア</summary>
        public long lastScore;

        /// <summary>ゲームオーバーになったContinueの回数</summary>
        public int lastContinueCount;

        /// <summary>合計スコア</summary>
        public long totalScore;

        /// <summary>Continueが発生した回数</summary>
        public int totalContinueCount;

        /// <summary>ベストスコア</summary>
        public long bestScore;

        /// <summary>StageManagerのStartStageが呼ばれているかどうかを保持するフラグ（各ステージ最初のプレイで領域が足りず、2回プレイ扱いになるのを防ぐ）</summary>
        public bool isStartStageCalled;

        /// <summary>
        /// Divides as double so the mean keeps its fraction; with no clears it yields NaN or
        /// infinity instead of throwing.
        /// </summary>
        public double AverageScore => totalScore / (double)clearCount;
    }

}
