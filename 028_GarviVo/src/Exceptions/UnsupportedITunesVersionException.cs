/*
 * Reports an unsupported database and records a CompatibilityType alongside the message id,
 * readable through the Compatibility property.
 */
using GarviVo.Parsers;

namespace GarviVo.Exceptions
{
    public class UnsupportedITunesVersionException : BaseSymeVexLibException
    {
        private CompatibilityType _compatibility;

        /// <summary>
        /// Both overloads store the same category and compatibility value; a call with only an id
        /// and a compatibility binds here, leaving MsgParas empty.
        /// </summary>
        public UnsupportedITunesVersionException(string msgId, CompatibilityType compatibility)
            : base(msgId)
        {
            this.Category = "zenteVan database not supported";
            _compatibility = compatibility;
        }

        public UnsupportedITunesVersionException(string msgId, CompatibilityType compatibility, params string[] msgParas)
            : base(msgId, msgParas)
        {
            this.Category = "zenteVan database not supported";
            _compatibility = compatibility;
        }

        public CompatibilityType Compatibility
        {
            get { return _compatibility; }
        }

    }
}
