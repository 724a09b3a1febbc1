/*
 * Carries the outcome of a cloud storage request. Success means only that there is no error
 * message: a status built with no argument, with null or with "" counts as success, and any
 * non-empty message counts as failure.
 */
namespace BrateVo.DotRike
{
    /// <summary>
    /// リクエストを処理した結果情報を表すクラス
    /// </summary>
    public class CloudStorageRequestStatus
    {
        /// <summary>
        /// リクエストを正しく処理したかどうか
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                return string.IsNullOrEmpty(ErrorMessage);
            }
        }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrorMessage { get; private set; }
        
        /// <summary>
        /// このオブジェクトの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="errorMessage">エラーメッセージ</param>
        public CloudStorageRequestStatus(string errorMessage = null)
        {
            ErrorMessage = errorMessage;
        }
    }
}
