/*
 * Exposes a revision number and revision date as public static values for other code to read.
 */
using System;

namespace Our
{
    // Revision information
    public static class RevisionInfo
    {
        private const string TAG = "RevisionInfo: ";

        public const Int32 _Revision = 0;
        public static readonly DateTime _RevisionDate = DateTime.FromBinary(0);
    }
}
