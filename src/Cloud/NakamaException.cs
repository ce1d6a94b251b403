/*
 * Exception wrapping a Nakama error, keeping the error and using its message.
 */
using System;
using Nakama;

namespace Cloud
{
    public class NakamaException : Exception
    {
        public readonly INError NError;

        public NakamaException(INError error) : base(error.Message)
        {
            NError = error;
        }
    }
}
