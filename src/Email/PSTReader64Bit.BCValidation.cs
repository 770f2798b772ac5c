/*
 * Checks candidate offsets of compressible BC table blocks found while scanning a 64-bit PST file,
 * and can dump the scanner's marker lists to CSV files for inspection. validateCompressibleBC
 * walks m_arrBCTabCompMarkLst and, for each candidate, runs up to 8192 bytes through
 * compressibleDecryption, which maps every byte through m_arrCompressibleEncryption. It then
 * checks the header in the mapped bytes and a trailer in the raw bytes, and removes each candidate
 * that fails. Each survivor becomes a GenericItem in m_genericItemsDictList, stored under its
 * trailer key or attached as a child of the item already stored under that key.
 * compressibleDecryption reads from m_BinaryReader at its current position, so
 * m_fileStream.Position is set just before each call. The two print methods write the same
 * fourteen marker lists and act only when a fixed debug directory exists.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using PrinoVex.Recovery;
using PrinoVex;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader64Bit : PSTReaderManager
    {

        /// <summary>
        /// Writes each of the fourteen marker lists to its own CSV file with a "Verified_" name
        /// prefix, in the same order and with the same layout as printBeforeMarkerDetails. Dumps
        /// taken at two points can therefore be compared file by file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void printVerifiedMarkerDetails()
        {
            // When the directory is absent the method writes nothing, so the dumps are switched on
            // only by creating that directory beforehand.
            if (Directory.Exists(@"c:\Prinovex-Debug-Point-AddressBook\Markers"))
            {
                // Each list is written inside its own try block, so a failure on one file (locked,
                // unwritable, a bad element) leaves the remaining dumps to run.
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arrIndexMarkLst.csv");
                    // CreateText creates the file or truncates an existing one, so every call
                    // replaces the previous dump rather than appending to it.
                    StreamWriter W = MyTestFile.CreateText();
                    // The output is a single-column CSV: a header row "offset" followed by one
                    // decimal value per line, in list order, so an empty list yields a file with
                    // only the header.
                    W.WriteLine("offset");
                    foreach (long val in m_arrIndexMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception ex)
                {
                    // Failures are logged at Fatal level, message then stack trace, but do not
                    // stop the method; the next list is still attempted.
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arrDescMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrDescMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arrAMapMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrAMapMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arrPMapMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrPMapMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                // Unlike the blocks around it, this dump and the following BCTabComp dump discard
                // any exception without logging it.
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arrBCTabNormalMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrBCTabNormalMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arrBCTabCompMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrBCTabCompMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arrBCTabHighMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrBCTabHighMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arr7CTabNormalMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arr7CTabNormalMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arr7CTabCompMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arr7CTabCompMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arr7CTabHighMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arr7CTabHighMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arrXBlockMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrXBlockMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arrXXBlockMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrXXBlockMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arrSLBlockMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrSLBlockMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Verified_m_arrSIBlockMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrSIBlockMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Writes the same fourteen marker lists as printVerifiedMarkerDetails to files with a
        /// "Before_" name prefix. Here every exception is discarded without logging, so a failed
        /// dump leaves no trace except a missing or partial file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void printBeforeMarkerDetails()
        {
            // The same directory check gates this method; without the directory it returns
            // immediately.
            if (Directory.Exists(@"c:\Prinovex-Debug-Point-AddressBook\Markers"))
            {
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrIndexMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrIndexMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrDescMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrDescMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrAMapMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrAMapMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrPMapMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrPMapMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrBCTabNormalMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrBCTabNormalMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrBCTabCompMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrBCTabCompMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrBCTabHighMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrBCTabHighMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arr7CTabNormalMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arr7CTabNormalMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arr7CTabCompMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arr7CTabCompMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arr7CTabHighMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arr7CTabHighMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrXBlockMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrXBlockMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrXXBlockMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrXXBlockMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrSLBlockMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrSLBlockMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
                try
                {
                    FileInfo MyTestFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrSIBlockMarkLst.csv");
                    StreamWriter W = MyTestFile.CreateText();
                    W.WriteLine("offset");
                    foreach (long val in m_arrSIBlockMarkLst)
                    {
                        W.WriteLine("{0}", val);
                    }
                    W.Close();
                }
                catch (Exception) { }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool validateStrongBC()
        {
            return true;
        }

        /// <summary>
        /// A 256-entry substitution table indexed by the raw byte value: mpbbI, the decoding table
        /// of the compressible (permute) encoding ([MS-PST] 5.1). The trailing comments give the
        /// highest index on each row.
        /// </summary>
        static byte[] m_arrCompressibleEncryption = { 0x47, 0xF1, 0xB4, 0xE6, 0x0B, 0x6A, 0x72, 0x48, 0x85, 0x4E, 0x9E, 0xEB, 0xE2, 0xF8, 0x94, 0x53, // 0x0F
                                                        0xE0, 0xBB, 0xA0, 0x02, 0xE8, 0x5A, 0x09, 0xAB, 0xDB, 0xE3, 0xBA, 0xC6, 0x7C, 0xC3, 0x10, 0xDD, // 0x1F
                                                        0x39, 0x05, 0x96, 0x30, 0xF5, 0x37, 0x60, 0x82, 0x8C, 0xC9, 0x13, 0x4A, 0x6B, 0x1D, 0xF3, 0xFB, // 0x2F
                                                        0x8F, 0x26, 0x97, 0xCA, 0x91, 0x17, 0x01, 0xC4, 0x32, 0x2D, 0x6E, 0x31, 0x95, 0xFF, 0xD9, 0x23, // 0x3F
                                                        0xD1, 0x00, 0x5E, 0x79, 0xDC, 0x44, 0x3B, 0x1A, 0x28, 0xC5, 0x61, 0x57, 0x20, 0x90, 0x3D, 0x83, // 0x4F
                                                        0xB9, 0x43, 0xBE, 0x67, 0xD2, 0x46, 0x42, 0x76, 0xC0, 0x6D, 0x5B, 0x7E, 0xB2, 0x0F, 0x16, 0x29, // 0x5F
                                                        0x3C, 0xA9, 0x03, 0x54, 0x0D, 0xDA, 0x5D, 0xDF, 0xF6, 0xB7, 0xC7, 0x62, 0xCD, 0x8D, 0x06, 0xD3, // 0x6F
                                                        0x69, 0x5C, 0x86, 0xD6, 0x14, 0xF7, 0xA5, 0x66, 0x75, 0xAC, 0xB1, 0xE9, 0x45, 0x21, 0x70, 0x0C, // 0x7F
                                                        0x87, 0x9F, 0x74, 0xA4, 0x22, 0x4C, 0x6F, 0xBF, 0x1F, 0x56, 0xAA, 0x2E, 0xB3, 0x78, 0x33, 0x50, // 0x8F
                                                        0xB0, 0xA3, 0x92, 0xBC, 0xCF, 0x19, 0x1C, 0xA7, 0x63, 0xCB, 0x1E, 0x4D, 0x3E, 0x4B, 0x1B, 0x9B, // 0x9F
                                                        0x4F, 0xE7, 0xF0, 0xEE, 0xAD, 0x3A, 0xB5, 0x59, 0x04, 0xEA, 0x40, 0x55, 0x25, 0x51, 0xE5, 0x7A, // 0xAF
                                                        0x89, 0x38, 0x68, 0x52, 0x7B, 0xFC, 0x27, 0xAE, 0xD7, 0xBD, 0xFA, 0x07, 0xF4, 0xCC, 0x8E, 0x5F, // 0xBF
                                                        0xEF, 0x35, 0x9C, 0x84, 0x2B, 0x15, 0xD5, 0x77, 0x34, 0x49, 0xB6, 0x12, 0x0A, 0x7F, 0x71, 0x88, // 0xCF
                                                        0xFD, 0x9D, 0x18, 0x41, 0x7D, 0x93, 0xD8, 0x58, 0x2C, 0xCE, 0xFE, 0x24, 0xAF, 0xDE, 0xB8, 0x36, // 0xDF
                                                        0xC8, 0xA1, 0x80, 0xA6, 0x99, 0x98, 0xA8, 0x2F, 0x0E, 0x81, 0x65, 0x73, 0xE4, 0xC2, 0xA2, 0x8A, // 0xEF
                                                        0xD4, 0xE1, 0x11, 0xD0, 0x08, 0x8B, 0x2A, 0xF2, 0xED, 0x9A, 0x64, 0x3F, 0xC1, 0x6C, 0xF9, 0xEC  // 0xFF
                                                        };

        /// <summary>
        /// Reads p_iSize bytes at the reader's current position and replaces each byte with the
        /// table entry at that byte's value. It hands back the mapped buffer, a MemoryStream over
        /// it and a BinaryReader over that stream, ready for header parsing from position 0.
        /// Returns false with all three outputs null when the size is out of range or any step
        /// throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool compressibleDecryption(int p_iSize, out byte[] p_byteBuffer, out Stream p_strm, out BinaryReader p_arrayBinReader)
        {
            try
            {
                // Only sizes from 1 to 8192 are accepted; zero, negative or larger sizes return
                // false without touching the file, which also covers a candidate lying at or past
                // the end of the file.
                if (p_iSize > 0 && p_iSize <= 8192)
                {
                    // ReadBytes returns fewer bytes than requested near the end of the stream
                    // instead of throwing, so the buffer may be shorter than p_iSize.
                    p_byteBuffer = m_BinaryReader.ReadBytes(p_iSize);
                }
                else
                {
                    // All out parameters must be assigned on every return path; callers test the
                    // return value and never use these nulls.
                    p_byteBuffer = null;
                    p_strm = null;
                    p_arrayBinReader = null;
                    return false;
                }

                // The buffer is walked in 512-byte segments, but each byte is mapped
                // independently, so the result is the same as a single pass; for p_iSize 1000 the
                // segments start at 0 and 512, the second covering 488 bytes.
                for (int iSegmentStartIndex = 0; iSegmentStartIndex < p_iSize; iSegmentStartIndex = iSegmentStartIndex + 512)
                {
                    // The bound on p_byteBuffer.Length stops the loop at the end of a short read,
                    // so a buffer of 300 bytes for a request of 1000 maps only those 300.
                    for (int iCounter = 0; (iCounter < 512 && (iSegmentStartIndex + iCounter) < p_iSize && (iSegmentStartIndex + iCounter) < p_byteBuffer.Length); iCounter++)
                    {
                        int iByteIndex = (p_byteBuffer[iSegmentStartIndex + iCounter]) % 512;
                        // The substitution is done in place, overwriting the raw bytes; the caller
                        // keeps no copy of the undecoded data from this read.
                        p_byteBuffer[iSegmentStartIndex + iCounter] = m_arrCompressibleEncryption[iByteIndex];
                    }

                }
                // The stream starts at position 0, so the caller's first ReadInt16 returns the
                // first two mapped bytes.
                p_strm = new MemoryStream(p_byteBuffer);
                p_arrayBinReader = new BinaryReader(p_strm);

                return true;
            }
            catch (Exception e)
            {
                // Any exception, for example from ReadBytes on a closed or failing file, is logged
                // and turned into a false result with null outputs.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                p_byteBuffer = null;
                p_strm = null;
                p_arrayBinReader = null;
                return false;
            }
        }

        /// <summary>
        /// Filters m_arrBCTabCompMarkLst in place, keeping only offsets whose surrounding bytes
        /// pass a chain of header and trailer checks, and registers each survivor in
        /// m_genericItemsDictList. Returns false when m_StopFlag is seen or an exception escapes
        /// the per-marker handling, otherwise true, however many markers were removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool validateCompressibleBC()
        {
            int iStartIndex = 0;
            int iLinetabIndex = 0;
            int iLinetabSize = 0;
            int iA5OffsetArrSize = 0;
            int iInnerXLIndex = 0;
            int iBBtIndex = 0;
            int iBBtRefType = 0;
            long lBtKeyValue = 0;
            long lTotalHeaderSize = 0;
            long lTotalBlockAligned64 = 0;

            long lBlockSize = 0;
            long lBBtKey = 0;
            int iDwPadding = 0;
            int sizeOfContainingBlock = 0;

            int index = 0;
            GenericItem objBCCompItem;
            GenericItem objContainingItem;

            byte[] byteBuffer;
            Stream strm;
            BinaryReader binReader;

            byte[] byteCBCBuffer;
            Stream strmCB;
            BinaryReader binReaderCB;
            try
            {
                // The count before filtering is kept only for the summary log line after the loop.
                int iBCTabInitalCount = m_arrBCTabCompMarkLst.Count;

                // The list is walked from the last index down, so RemoveAt(index) shifts only
                // entries that have already been visited and no candidate is skipped.
                for (index = m_arrBCTabCompMarkLst.Count - 1; index >= 0; index--)
                {
                    // On a stop request the method returns at once, leaving entries above index
                    // filtered and entries at or below it unchecked.
                    if (m_StopFlag)
                        return false;
                    try
                    {
                        //read block signature
                        if (((long)m_arrBCTabCompMarkLst[index] - 2) < 0)
                        {
                            // A marker below 2 cannot have the two bytes before it that the block
                            // read starts from, so it is dropped.
                            m_arrBCTabCompMarkLst.RemoveAt(index);
                            continue;
                        }
                        byteBuffer = null;
                        strm = null;
                        binReader = null;
                        // The block is taken to begin two bytes before the stored marker offset,
                        // and every read and the item's FileOffset use that adjusted position.
                        m_fileStream.Position = ((long)m_arrBCTabCompMarkLst[index] - 2);
                        // Normally 8192; near the end of the file it shrinks to the bytes left
                        // after the marker, measured from the marker rather than from marker - 2.
                        // For a marker at 1000 in a 5000-byte file, 9192 is not below 5000, so the
                        // size is 4000.
                        sizeOfContainingBlock = (int)(((long)m_arrBCTabCompMarkLst[index] + 8192 < m_fileStream.Length) ? 8192 : (m_fileStream.Length - ((long)m_arrBCTabCompMarkLst[index])));

                        // From here strm and binReader read the mapped copy; the trailer checks
                        // further down read raw bytes from the file instead.
                        if (!compressibleDecryption(sizeOfContainingBlock, out byteBuffer, out strm, out binReader))
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(index);
                            continue;
                        }

                        iStartIndex = 0;
                        iLinetabIndex = 0;
                        iLinetabSize = 0;
                        iA5OffsetArrSize = 0;
                        iInnerXLIndex = 0;
                        lTotalHeaderSize = 0;
                        lTotalBlockAligned64 = 0;
                        lBBtKey = 0;
                        iDwPadding = 0;
                        iBBtIndex = 0;
                        iBBtRefType = 0;


                        //The first 2 bytes of a Compressible NBT/BBT buffer specify a Slot Offset reference
                        strm.Position = 0;
                        // The first two mapped bytes give the offset of the count and offset table
                        // inside the block.
                        iStartIndex = binReader.ReadInt16();
                        // The offset must leave at least 8 bytes before the end of the buffer;
                        // with a size of 8192 the largest accepted value is 8184.
                        if (iStartIndex < 0 || iStartIndex > (((long)sizeOfContainingBlock) - 2 - 6))
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(index);
                            continue;
                        }

                        strm.Position = iStartIndex;
                        // The value at iStartIndex is an entry count; it must be at least 1 and no
                        // more than the number of 2-byte slots remaining after iStartIndex.
                        iLinetabSize = binReader.ReadInt16();
                        if (iLinetabSize < 1 || iLinetabSize > (sizeOfContainingBlock - iStartIndex) / 2)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(index);
                            continue;
                        }
                        // The count is widened by two entries and converted to bytes. For
                        // iStartIndex 100 and a count of 10, the table takes 12 entries or 24
                        // bytes, so iBBtIndex is 124.
                        iLinetabSize += 2;
                        iA5OffsetArrSize = iLinetabSize * 2;
                        iBBtIndex = iStartIndex + iA5OffsetArrSize;
                        // iBBtIndex may equal the buffer size; the ReadInt16 there then throws at
                        // the end of the stream, and the inner catch drops the marker.
                        if (iBBtIndex < 0 || iBBtIndex > sizeOfContainingBlock)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(index);
                            continue;
                        }
                        // The header size is iBBtIndex + 2. That value plus 16 is rounded up to a
                        // multiple of 64, and 16 is taken off again. For iBBtIndex 124: header
                        // 126, 142 rounds to 192, so lBlockSize is 176 and the trailer sits at
                        // 176..191.
                        lTotalHeaderSize = (iBBtIndex + 2);
                        lTotalBlockAligned64 = (((lTotalHeaderSize + 16) / 64) + (((lTotalHeaderSize + 16) % 64) == 0 ? 0 : 1));
                        lBlockSize = (lTotalBlockAligned64 * 64) - 16;
                        strm.Position = iBBtIndex;
                        iBBtRefType = binReader.ReadInt16();
                        // The 16-bit value stored at iBBtIndex must equal iStartIndex or
                        // iStartIndex - 1; any other value rejects the candidate.
                        if (iBBtRefType != (iStartIndex - 1) && iBBtRefType != iStartIndex)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(index);
                            continue;
                        }

                        // The file is reread from the block start to fetch lBlockSize + 16 raw
                        // bytes, because the trailer fields are compared without the byte
                        // substitution.
                        m_fileStream.Position = ((long)m_arrBCTabCompMarkLst[index] - 2);
                        byteCBCBuffer = m_BinaryReader.ReadBytes((int)lBlockSize + 16);
                        // A short read means the computed block runs past the end of the file, so
                        // the candidate is dropped.
                        if (byteCBCBuffer.Length != (lBlockSize + 16))
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(index);
                            continue;
                        }
                        strmCB = new MemoryStream(byteCBCBuffer);
                        if (strmCB == null)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(index);
                            continue;
                        }
                        binReaderCB = new BinaryReader(strmCB);
                        if (binReaderCB == null)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(index);
                            continue;
                        }
                        // The first trailer layout is tried first: a 16-bit size at lBlockSize and
                        // a 64-bit key at lBlockSize + 8.
                        strmCB.Position = lBlockSize;
                        iDwPadding = binReaderCB.ReadInt16();
                        strmCB.Position = lBlockSize + 8;
                        lBtKeyValue = binReaderCB.ReadInt64();
                        // If that size is zero or does not match the header size, the second
                        // layout is tried: a 16-bit size at lBlockSize + 4 and a 32-bit key at
                        // lBlockSize + 8, widened into the long key.
                        if (iDwPadding == 0 || iDwPadding != lTotalHeaderSize)
                        {
                            strmCB.Position = lBlockSize + 4;
                            iDwPadding = binReaderCB.ReadInt16();
                            strmCB.Position = lBlockSize + 8;
                            lBtKeyValue = binReaderCB.ReadInt32();
                        }
                        // Under whichever layout was read last, the trailer size must equal the
                        // computed header size (126 in the example above), or the candidate is
                        // dropped.
                        if (iDwPadding != lTotalHeaderSize)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(index);
                            continue;
                        }
                        strm.Position = (iStartIndex + 2);
                        bool bIndexOutOfBounds = false;
                        // Because iLinetabSize already includes the two extra entries, this reads
                        // from iStartIndex + 2 through iBBtIndex inclusive. The last value checked
                        // is therefore the one compared at iBBtIndex above. Every entry must lie
                        // between 0 and iStartIndex.
                        for (int i = 0; i < iLinetabSize; i++)
                        {
                            //offset Read hear
                            iInnerXLIndex = binReader.ReadInt16();
                            if (iInnerXLIndex < 0 || iInnerXLIndex > iStartIndex)
                            {
                                bIndexOutOfBounds = true;
                                break;
                            }
                        }
                        if (bIndexOutOfBounds)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(index);
                            continue;
                        }
                        objBCCompItem = new GenericItem();
                        // The item records the adjusted block start, the trailer key as its Id,
                        // and the header size that the trailer confirmed.
                        objBCCompItem.FileOffset = ((long)m_arrBCTabCompMarkLst[index] - 2);
                        objBCCompItem.Id = lBtKeyValue;
                        objBCCompItem.itemType = BlockType.BCCompType;
                        objBCCompItem.size = iDwPadding;
                        // Blocks sharing a key are grouped: the first one seen is stored under the
                        // key, and later ones become children of it.
                        if (m_genericItemsDictList.TryGetValue(lBtKeyValue, out objContainingItem))
                        {
                            bool bExist = false;
                            if (objContainingItem.ChildNodes != null)
                            {
                                foreach (GenericItem childExistElement in objContainingItem.ChildNodes)
                                {
                                    // A child counts as a duplicate only when both its file offset
                                    // and its size match an existing child, so repeated validation
                                    // of the same block does not add it twice.
                                    if (childExistElement.FileOffset == objBCCompItem.FileOffset && childExistElement.size == objBCCompItem.size)
                                    {
                                        bExist = true;
                                        break;
                                    }
                                }
                            }
                            if (!bExist)
                            {
                                // ChildNodes is created only when the first child is added, so
                                // items without children keep a null list.
                                if (objContainingItem.ChildNodes == null)
                                    objContainingItem.ChildNodes = new ArrayList();
                                objContainingItem.ChildNodes.Add(objBCCompItem);
                            }
                        }
                        else
                        {
                            // No item has this key yet, so the block itself becomes the stored
                            // entry; it is stored under objBCCompItem.Id, which equals
                            // lBtKeyValue.
                            PSTReaderManager.m_genericItemsDictList.Add(objBCCompItem.Id, objBCCompItem);
                        }

                    }
                    catch { this.m_arrBCTabCompMarkLst.RemoveAt(index); }
                }
                // Initial minus final count gives the number of rejected markers for the log line;
                // stop requests return earlier and skip this line.
                int iBCTabFinalCount = m_arrBCTabCompMarkLst.Count;
                m_objLogFile.Info("validateCompressibleBC : Compressible BC markers verified successfully; Initial Count = " + iBCTabInitalCount + " Final Count = " + iBCTabFinalCount + " Rejected Node = " + (iBCTabInitalCount - iBCTabFinalCount));
            }
            catch (Exception ex)
            {
                // Only failures outside the per-marker try, such as the Count read on a missing
                // list, reach this handler; the method then logs and returns false.
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }

            // True means the walk finished; the filtered list and the dictionary entries are the
            // real outcome.
            return true;
        }

    }
}
