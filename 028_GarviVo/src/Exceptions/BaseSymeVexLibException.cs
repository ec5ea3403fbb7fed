/*
 * Base for the library's exceptions: each carries a message id, optional format parameters and a
 * category, which the derived types here overwrite right after construction.
 */
using System;

namespace GarviVo.Exceptions
{
    public class BaseSymeVexLibException : Exception
    {
        private string _messageId;
        private string[] _msgParas;
        private string _category;

        public string MessageId
        {
            get { return _messageId; }
            set { this._messageId = value; }
        }

        public string[] MsgParas
        {
            get { return _msgParas; }
            set { this._msgParas = value; }
        }

        /// <summary>
        /// Without an inner exception, Exception's parameterless constructor runs, so Message holds
        /// the framework's default text and MessageId carries the meaning.
        /// </summary>
        public BaseSymeVexLibException(string messageId, params string[] msgParas)
        {
            _category = "GarviVo Exception";
            this._messageId = messageId;
            this._msgParas = msgParas;
        }

        /// <summary>
        /// Message is always the fixed text BaseSymeVexLibException, so the real key is
        /// MessageId.
        /// </summary>
        public BaseSymeVexLibException(Exception innerException, string messageId, params string[] msgParas)
            : base("BaseSymeVexLibException", innerException)
        {
            _category = "GarviVo Exception";
            this._messageId = messageId;
            this._msgParas = msgParas;
        }

        /// <summary>
        /// Defaults to GarviVo Exception in both constructors; it is settable so derived types can
        /// replace it.
        /// </summary>
        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }
    }
}
