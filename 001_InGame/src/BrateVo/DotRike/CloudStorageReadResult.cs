using System;

namespace BrateVo.DotRike
{
    /// <summary>
    /// クラウドからデータを読み込みリクエストを処理した結果情報を表すクラス
    /// </summary>
    public class CloudStorageReadResult
    {
        /// <summary>
        /// 読み込みリクエストを処理した結果
        /// </summary>
        public CloudStorageRequestStatus Status { get; private set; }
        /// <summary>
        /// データの説明
        /// </summary>
        public string Description { get; private set; }
        /// <summary>
        /// 最終更新日
        /// </summary>
        public DateTimeOffset? LastModifiedTimestamp { get; private set; }
        /// <summary>
        /// データの配列 (読み込みリクエストの処理結果 Status が失敗の場合 null)
        /// </summary>
        public byte[] Data { get; private set; }
        
        /// <summary>
        /// このオブジェクトの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="status">読み込みリクエストを処理した結果</param>
        public CloudStorageReadResult(CloudStorageRequestStatus status)
        {
            // Failure form: every field but Status stays null, so callers must check
            // Status.IsSuccess before using Data.
            Status = status;
            Description = null;
            LastModifiedTimestamp = null;
            Data = null;
        }

        /// <summary>
        /// このオブジェクトの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="status">読み込みリクエストを処理した結果</param>
        /// <param name="description">データの説明</param>
        /// <param name="lastModifiedTimestamp">最終更新日</param>
        /// <param name="data">データの配列 (読み込みリクエストの処理結果 Status が失敗の場合 null)</param>
        public CloudStorageReadResult(CloudStorageRequestStatus status, string description, DateTimeOffset lastModifiedTimestamp, byte[] data)
        {
            // Success form: the timestamp is always set here, so LastModifiedTimestamp is null
            // only in the failure form.
            Status = status;
            Description = description;
            LastModifiedTimestamp = lastModifiedTimestamp;
            Data = data;
        }
    }
}
