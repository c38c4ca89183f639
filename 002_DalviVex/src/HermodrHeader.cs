/*
 * Builds and parses a fixed 16-byte big-endian header and puts it in front of a text payload for
 * sending. The header fields are held in private variables. The value constructors pack those
 * fields into the byte array, and the byte-array constructor unpacks an existing 16 bytes into
 * them. AppendMessage sets the length field from the encoded payload, repacks, and returns the
 * header followed by the payload. GetHeader hands out the internal array as it currently stands.
 */
using System;
using System.Text;


namespace DalviVex
{
    class HermodrHeader
    {
        /// <summary>
        /// Wire image of the header. PackHeader rewrites all 16 bytes from the fields, and
        /// UnpackHeader reads the fields back out of it.
        /// </summary>
        byte[] _header = new byte[ 16 ];

        /// <summary>
        /// Format and version share the first two bytes, so only the low 4 bits of _h_format and
        /// the low 12 bits of _h_version survive packing.
        /// </summary>
        byte _h_format = 0x00;
        ushort _h_version = 0x0000;
        ushort _h_dest = 0xFFFF;
        ushort _h_src = 0xFFFF;
        ushort _h_appID = 0x0000;
        ushort _h_msgID = 0x0000;
        ushort _h_msgLen = 0x0000;
        uint _h_userID = 0x0000;

        /// <summary>
        /// Constructor for newly formed header with 0 length user message.
        /// </summary>
        public HermodrHeader( ushort version, ushort dest, ushort src, ushort appID, ushort msgID )
        {
            Initialize( version, dest, src, appID, msgID, 0, 0 );
        }

        /// <summary>
        /// Constructor for newly formed header with user message.
        /// </summary>
        public HermodrHeader( ushort version, ushort dest, ushort src, ushort appID, ushort msgID, ushort msgLen, uint userID )
        {
            Initialize( version, dest, src, appID, msgID, msgLen, userID );
        }

        /// <summary>
        /// Constructor for existing header from 16 bytes.
        /// </summary>
        public HermodrHeader( byte[] header )
        {
            // Any other length is rejected before the array is kept, because UnpackHeader reads
            // indexes 0 to 15 without further checks.
            if ( header.Length != 16 )
                throw new FormatException( "Expected header to be 16 bytes." );

            // The caller's array is kept by reference, so a later AppendMessage repacks into that
            // same array.
            _header = header;

            UnpackHeader();
        }

        private void Initialize( ushort version, ushort dest, ushort src, ushort appID, ushort msgID, ushort msgLen, uint userID )
        {
            // Store struct in local variables. Pack on 'sending'.
            _h_format = (byte)( ( version & 0xF000 ) >> 12 );
            // The version argument carries both fields. For 0x1234 the top nibble gives format 1
            // and the low 12 bits give version 0x234, which PackHeader writes back as bytes 0x12
            // 0x34.
            _h_version = (ushort)( version & 0x0FFF );
            _h_dest = dest;
            _h_src = src;
            _h_appID = appID;
            _h_msgID = msgID;
            _h_msgLen = msgLen;
            _h_userID = userID;

            // Packing here makes GetHeader usable straight after construction, even if no message
            // is ever appended.
            PackHeader();
        }

        private void UnpackHeader()
        {
            _h_format = (byte)( _header[ 0 ] >> 4 );
            _h_version = (ushort)( ( ( _header[ 0 ] & 0x0F ) << 8 ) | ( _header[ 1 ] ) );
            // Each 16-bit field is two bytes, most significant first. Bytes 0x01 0x02 at offsets 2
            // and 3 give dest 0x0102, which is 258.
            _h_dest = (ushort)( ( _header[ 2 ] << 8 ) | ( _header[ 3 ] ) );
            _h_src = (ushort)( ( _header[ 4 ] << 8 ) | ( _header[ 5 ] ) );
            _h_appID = (ushort)( ( _header[ 6 ] << 8 ) | ( _header[ 7 ] ) );
            _h_msgID = (ushort)( ( _header[ 8 ] << 8 ) | ( _header[ 9 ] ) );
            _h_msgLen = (ushort)( ( _header[ 10 ] << 8 ) | ( _header[ 11 ] ) );
            // The user ID fills the last four bytes, most significant byte first.
            _h_userID = (uint)( _header[ 12 ] << 24 ) | (uint)( _header[ 13 ] << 16 ) | (uint)( _header[ 14 ] << 8 ) | ( _header[ 15 ] );
        }

        private void PackHeader()
        {
            // Byte 0 joins the format nibble with version bits 8 to 11. The masks on the other
            // fields keep each byte to its low eight bits.
            _header[ 0 ] = (byte)( _h_format << 4 | _h_version >> 8 );
            _header[ 1 ] = (byte)( _h_version & 0x00FF );
            _header[ 2 ] = (byte)( _h_dest >> 8 & 0x00FF );
            _header[ 3 ] = (byte)( _h_dest & 0x00FF );
            _header[ 4 ] = (byte)( _h_src >> 8 & 0x00FF );
            _header[ 5 ] = (byte)( _h_src & 0x00FF );
            _header[ 6 ] = (byte)( _h_appID >> 8 & 0x00FF );
            _header[ 7 ] = (byte)( _h_appID & 0x00FF );
            _header[ 8 ] = (byte)( _h_msgID >> 8 & 0x00FF );
            _header[ 9 ] = (byte)( _h_msgID & 0x00FF );
            _header[ 10 ] = (byte)( _h_msgLen >> 8 & 0x00FF );
            _header[ 11 ] = (byte)( _h_msgLen & 0x00FF );
            _header[ 12 ] = (byte)( _h_userID >> 24 & 0x000000FF );
            _header[ 13 ] = (byte)( _h_userID >> 16 & 0x000000FF );
            _header[ 14 ] = (byte)( _h_userID >> 8 & 0x000000FF );
            _header[ 15 ] = (byte)( _h_userID & 0x000000FF );
        }

        public byte[] AppendMessage( string message )
        {
            // The byte count, not the string length, sets the length field, and that count depends
            // on the platform's default encoding.
            byte[] msgBytes = Encoding.Default.GetBytes( message );
            byte[] buffer = new byte[ msgBytes.Length + 16 ];

            // The cast keeps only the low 16 bits, so a 70000-byte payload would record a length
            // of 4464.
            _h_msgLen = (ushort)msgBytes.Length;

            // Repacking is needed because the length field has just changed. This also rewrites
            // the _header array shared with GetHeader callers.
            PackHeader();

            Buffer.BlockCopy( _header, 0, buffer, 0, 16 );
            Buffer.BlockCopy( msgBytes, 0, buffer, 16, msgBytes.Length );

            return buffer;
        }

        public byte[] GetHeader()
        {
            // Returns the live internal array, so any change a caller makes alters this header's
            // bytes.
            return _header;
        }
    }
}
