/*
 * Wraps the exception raised while reading the database, keeping it as InnerException so the
 * original cause and stack trace survive.
 */
using System;
using GarviVo.Parsers;

namespace GarviVo.Exceptions
{
    public class ParseException : BaseSymeVexLibException
    {
        public ParseException(Exception innerException, string msgId, params string[] msgParas)
            : base(innerException,msgId,msgParas)
        {
            this.Category = "Your zenteVan database could not be read";
        }

    }
}
