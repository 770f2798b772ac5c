/*
 * Filters candidate block offsets found in the file, keeping only those whose bytes parse as an
 * indexed block with a matching trailer, and merges descriptor leaf entries into a dictionary
 * keyed by Id. validateNormalBC and validateCompressibleBC walk their marker lists from the end,
 * remove each offset that fails a check, and register each accepted block as a GenericItem in
 * m_genericItemsDictList, attaching blocks with an identifier already present as children of that
 * entry. The compressible variant first decodes the block bytes through compressibleDecryption.
 * readDescLeafNode and readDescLeafNode32bit read fixed-size entries from a reader the caller has
 * already positioned. Both validators set m_fileStream.Position before reading through
 * m_BinaryReader, so they leave the file position changed.
 */
using System;
using System.Collections;
using System.IO;
using log4net;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader32Bit : PSTReaderManager
    {
        /// <summary>
        /// When the debug marker folder exists, writes one CSV per marker list: the header line
        /// "offset" followed by one value per line, in list order. The lists are only read, never
        /// changed. If the folder is absent, the method does nothing at all.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void printBeforeMarkerDetails()
        {
            // The folder's existence is the only switch; no folder is created, so the dump runs
            // only where one was made beforehand.
            if (System.IO.Directory.Exists(@"c:\Prinovex-Debug-Point-AddressBook\Markers"))
            {
                try
                {
                    // FileInfo.CreateText creates the file or truncates an existing one, so each
                    // run replaces the previous dump of this list.
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrIndexMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();

                    objWriter.WriteLine("offset");
                    // Elements are unboxed as long; an element of another type throws, and the
                    // catch below ends this list's dump at that point.
                    foreach (long lOffset in m_arrIndexMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                // Each list has its own try block, so an exception while writing one file still
                // lets the remaining lists be dumped.
                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrDescMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();

                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arrDescMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrAMapMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();
                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arrAMapMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrPMapMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();
                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arrPMapMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrBCTabNormalMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();
                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arrBCTabNormalMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrBCTabCompMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();
                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arrBCTabCompMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrBCTabHighMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();
                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arrBCTabHighMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arr7CTabNormalMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();
                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arr7CTabNormalMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arr7CTabCompMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();
                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arr7CTabCompMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arr7CTabHighMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();
                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arr7CTabHighMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrXBlockMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();
                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arrXBlockMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrXXBlockMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();
                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arrXXBlockMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrSLBlockMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();
                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arrSLBlockMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                { }

                try
                {
                    FileInfo objFile = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Markers\Before_m_arrSIBlockMarkLst.csv");
                    StreamWriter objWriter = objFile.CreateText();
                    objWriter.WriteLine("offset");
                    foreach (long lOffset in m_arrSIBlockMarkLst)
                    {
                        objWriter.WriteLine("{0}", lOffset);
                    }

                    objWriter.Close();
                    objWriter = null;
                    objFile = null;
                }
                catch (Exception ex)
                {

                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool validateStrongBC()
        {
            return true;
        }

        /// <summary>
        /// compressible decryption
        /// </summary>
        /// <param name="p_iSize">block size to be read</param>
        /// <param name="p_byteBuffer">Byte Buffer for decrypted data</param>
        /// <param name="p_strm">memory stream for decrypted data</param>
        /// <param name="p_arrayBinReader">binary reader</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool compressibleDecryption(int p_iSize, out byte[] p_byteBuffer, out System.IO.Stream p_strm, out System.IO.BinaryReader p_arrayBinReader)
        {
            // Reads p_iSize bytes at m_BinaryReader's current position and replaces each byte with
            // the m_arrCompressibleEncryption entry indexed by that byte's value. The decoded
            // buffer is then wrapped in a MemoryStream and a BinaryReader, both at position 0. On
            // failure all three outputs are null and the result is false, so callers must check
            // the result before touching them.
            try
            {
                // Sizes outside 1..8192 (0x2000, the most validateCompressibleBC asks for) are
                // rejected before any read. A zero or negative size arises there when the marker
                // lies at or past the end of the file.
                if (p_iSize > 0 && p_iSize <= 8192)
                {
                    p_byteBuffer = m_BinaryReader.ReadBytes(p_iSize);
                }
                else
                {
                    p_byteBuffer = null;
                    p_strm = null;
                    p_arrayBinReader = null;
                    return false;
                }

                // Bytes are processed in 512-byte chunks; each output byte depends only on its own
                // input value, so the chunk size does not affect the result.
                for (int i = 0; i < p_iSize; i = i + 512)
                {
                    // The (i + j) < p_iSize bound stops inside the last partial chunk. If
                    // ReadBytes returned fewer than p_iSize bytes near the end of the file,
                    // indexing past the buffer throws and the catch returns false.
                    for (int j = 0; j < 512 && (i + j) < p_iSize; j++)
                    {
                        // The index is the byte's value, 0..255.
                        int index = p_byteBuffer[i + j] % 512;
                        p_byteBuffer[i + j] = m_arrCompressibleEncryption[index];
                    }// End of for (int j = 0; j < 512 && (i + j) < p_iSize; j++)

                }// End of for (int i = 0; i < p_iSize; i = i + 512)

                // The stream wraps the decoded array itself, so reads through p_arrayBinReader see
                // the decoded bytes.
                p_strm = new System.IO.MemoryStream(p_byteBuffer);
                p_arrayBinReader = new System.IO.BinaryReader(p_strm);
                return true;
            }
            catch (Exception ex)
            {

                m_objLogFile.Fatal("compressibleDecryption : Exception decrypting compressible decrypion; Exception : " + ex.Message);
                p_byteBuffer = null;
                p_strm = null;
                p_arrayBinReader = null;
                return false;
            }
        }

        /// <summary>
        /// Validates BC markers in PST file for compressible Encryption Type.
        /// </summary>
        /// <returns>return true if object successfully validated otherwise false</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool validateCompressibleBC()
        {
            //Debug variables
            int iInitialMarkerCount = 0;
            int iFinalMarkerCount = 0;

            //Start of variables optimization
            int arrayCountVar = 0;
            int eIndex = 0;
            int iIndexEndPos = 0;
            int iItemOffset = 0;
            int iTrailerSize = 0;
            int lBlockID = 0;
            long lBlockSize = 0;
            long lIndexReadPos = 0;
            long lBTreeDescFileOffset = 0;
            long lBCHeaderLen = 0;
            long lReadSize = 0;
            //End of variables optimization

            int countToRead = 0;

            // b1 is reused three ways: first as compressibleDecryption's result, then as the flag
            // for an out-of-range item offset, then as the flag for an identical child already
            // registered.
            bool b1 = false;
            // arrBuff, strm and arrayBinReader hold the decoded first bytes of the block and are
            // used to parse its index area.
            byte[] arrBuff = null;
            System.IO.Stream strm = null;
            System.IO.BinaryReader arrayBinReader = null;

            // buffer, memStram and binReader hold a second, undecoded read of the whole block,
            // used only to read its trailer.
            byte[] buffer = null;
            System.IO.Stream memStram = null;
            System.IO.BinaryReader binReader = null;

            try
            {
                //Debug
                iInitialMarkerCount = m_arrBCTabCompMarkLst.Count;

                // Each list entry m is a candidate block that starts two bytes before m. Walking
                // from the end means RemoveAt(i) only shifts entries that were already visited.
                // Every failed check removes the entry and moves on, so after a full pass the list
                // holds only accepted markers. Each accepted marker has also been recorded in
                // m_genericItemsDictList.
                for (int i = m_arrBCTabCompMarkLst.Count - 1; i >= 0; i--)
                {
                    // A stop request returns false at once. Entries below i stay unchecked, and
                    // the summary line is not logged.
                    if (m_StopFlag)
                        return false;

                    try
                    {
                        //check pst file has full size limit in 64bits or not
                        if ((long)m_arrBCTabCompMarkLst[i] - 2 < 0)
                        {
                            // The read starts at m - 2, so a marker below 2 would need a negative
                            // file position.
                            m_arrBCTabCompMarkLst.RemoveAt(i);
                            continue;
                        }

                        // Outputs from the previous marker are cleared so that a rejected
                        // candidate cannot reuse them.
                        arrBuff = null;
                        strm = null;
                        arrayBinReader = null;

                        buffer = null;
                        memStram = null;
                        binReader = null;

                        // The block is read from two bytes before the marker, so offset 0 of the
                        // buffer is file offset m - 2.
                        m_fileStream.Position = ((long)m_arrBCTabCompMarkLst[i] - 2);
                        // Asks for 0x2000 bytes when m + 0x2000 lies before the end of the file,
                        // otherwise for the remainder counted from m. For example, a 0x10100-byte
                        // file with marker 0x10000 gives 0x100. A marker at or beyond the end
                        // gives 0 or less, which compressibleDecryption rejects.
                        lReadSize = ((((long)m_arrBCTabCompMarkLst[i] + 0x2000) < m_fileStream.Length) ? 0x2000 : (m_fileStream.Length - (long)m_arrBCTabCompMarkLst[i]));
                        b1 = compressibleDecryption((int)lReadSize, out arrBuff, out strm, out arrayBinReader);

                        if (!b1)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(i);
                            continue;
                        }

                        // All parse values are reset per marker so nothing from the previous
                        // candidate carries into this one.
                        arrayCountVar = 0;
                        eIndex = 0;
                        countToRead = 0;
                        iIndexEndPos = 0;
                        iItemOffset = 0;
                        lBlockSize = 0;
                        lIndexReadPos = 0;
                        iTrailerSize = 0;
                        lBCHeaderLen = 0;
                        lBTreeDescFileOffset = 0;
                        lBlockID = 0;
                        strm.Position = 0;
                        // The first Int16 of the decoded block is taken as the offset of its index
                        // area. The check below keeps it within 0..lReadSize - 8, so the count
                        // word and the later reads start inside the buffer.
                        arrayCountVar = arrayBinReader.ReadInt16();

                        //avoid buffer overrun while reading
                        if (arrayCountVar < 0 || arrayCountVar > (lReadSize - 2 - 6))
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(i);
                            continue;
                        }

                        // At the index offset, an Int16 holds the item count n. It must be at
                        // least 1 and no more than the number of Int16 slots left after the index
                        // offset.
                        strm.Position = arrayCountVar;

                        eIndex = arrayBinReader.ReadInt16();

                        //avoid buffer overrun while reading
                        if (eIndex < 1 || eIndex > (lReadSize - arrayCountVar) / 2)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(i);
                            continue;
                        }

                        // After adding 2, countToRead is 2(n+2) and iIndexEndPos is arrayCountVar
                        // + 2(n+2). The word at iIndexEndPos is then checked as the signature.
                        // Example: arrayCountVar 100 and n 3 give eIndex 5, countToRead 10 and
                        // iIndexEndPos 110.
                        eIndex = eIndex + 2;

                        countToRead = (eIndex * 2);

                        iIndexEndPos = arrayCountVar + countToRead;

                        //avoid buffer overrun while reading.
                        if (iIndexEndPos < 0 || iIndexEndPos > lReadSize)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(i);
                            continue;
                        }

                        // lIndexReadPos is the first byte past the signature word, and the
                        // trailer's size field must equal it; in the example above it is 112.
                        lIndexReadPos = (long)iIndexEndPos + 2;

                        // the block is aligned on a 64 byte boundary
                        lBlockSize = (lIndexReadPos + 16) / 64 + (((lIndexReadPos + 16) % 64 == 0) ? 0 : 1);
                        // lIndexReadPos + 16 is rounded up to a whole number of 64-byte units, and
                        // the trailer's 16 bytes sit at the end of that span, starting at
                        // lBCHeaderLen. With lIndexReadPos 112, 128/64 divides evenly into 2
                        // units, so lBCHeaderLen is 112 and the trailer follows right after the
                        // signature. With 114, 130 rounds up to 3 units, so lBCHeaderLen is 176.
                        lBCHeaderLen = lBlockSize * 64 - 16;

                        strm.Position = (long)iIndexEndPos;
                        // The signature must equal arrayCountVar or arrayCountVar - 1; with
                        // arrayCountVar 100, only 99 or 100 pass.
                        lBlockID = arrayBinReader.ReadInt16();

                        //check signature
                        if (lBlockID != (arrayCountVar - 1) && lBlockID != arrayCountVar)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(i);
                            continue;
                        }
                        //read whole block to read its trailer

                        m_fileStream.Position = ((long)m_arrBCTabCompMarkLst[i] - 2);
                        // The block is read again from m - 2, undecoded, for lBCHeaderLen + 16
                        // bytes, because the trailer is taken from the raw bytes. A shorter read
                        // near the end of the file rejects the marker.
                        buffer = m_BinaryReader.ReadBytes((int)lBCHeaderLen + 16); // 16 is the descriptor header length

                        if (buffer.Length != lBCHeaderLen + 16)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(i);
                            continue;
                        }
                        memStram = new System.IO.MemoryStream(buffer);

                        if (memStram == null)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(i);
                            continue;
                        }

                        binReader = new System.IO.BinaryReader(memStram);

                        if (binReader == null)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(i);
                            continue;
                        }

                        // The 64-bit trailer layout is tried first: an Int16 size at lBCHeaderLen
                        // and an Int64 identifier at lBCHeaderLen + 8.
                        memStram.Position = lBCHeaderLen;
                        iTrailerSize = binReader.ReadInt16();
                        memStram.Position = lBCHeaderLen + 8;
                        lBTreeDescFileOffset = binReader.ReadInt64(); //DescID of page or leaf child

                        //fall back to the 32 bit trailer layout
                        if ((iTrailerSize == 0) || (iTrailerSize != lIndexReadPos))
                        {
                            // In the alternate layout, the size is the Int16 at lBCHeaderLen + 4
                            // and the identifier is the Int32 at lBCHeaderLen + 8. It replaces
                            // both values read above, and the size is checked again below.
                            memStram.Position = lBCHeaderLen + 4;
                            iTrailerSize = binReader.ReadInt16();
                            memStram.Position = lBCHeaderLen + 8;
                            lBTreeDescFileOffset = binReader.ReadInt32(); //DescID of page or leaf child
                        }

                        // Whichever layout was used, the size must equal lIndexReadPos, so a block
                        // whose trailer disagrees with its own index is rejected.
                        if (iTrailerSize != lIndexReadPos)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(i);
                            continue;
                        }

                        // Item offsets are read from the decoded block, starting at the word after
                        // the count. eIndex is n+2 words, so the loop ends at the signature word,
                        // which always passes because it is arrayCountVar or arrayCountVar - 1.
                        // Each offset must lie in 0..arrayCountVar, that is, at or before the
                        // index area.
                        strm.Position = arrayCountVar + 2;
                        b1 = false;

                        //Total Items in current block
                        for (int j = 0; j < eIndex; j++)
                        {
                            iItemOffset = arrayBinReader.ReadInt16();

                            if (iItemOffset < 0 || iItemOffset > arrayCountVar)
                            {
                                b1 = true;
                                break;
                            }
                        }

                        if (b1)
                        {
                            m_arrBCTabCompMarkLst.RemoveAt(i);
                            continue;
                        }

                        //Successfully validated BC block
                        GenericItem objItem = new GenericItem();
                        // FileOffset records the block start (m - 2), Id the identifier from the
                        // trailer, and size the trailer's size value.
                        objItem.FileOffset = (long)m_arrBCTabCompMarkLst[i] - 2;
                        objItem.Id = lBTreeDescFileOffset;
                        objItem.itemType = BlockType.BCCompType;
                        objItem.size = iTrailerSize;

                        GenericItem objExistingItem = null;

                        // Blocks sharing an identifier are grouped. The first one registered under
                        // it, by this method or another that fills m_genericItemsDictList, stays
                        // as the dictionary entry. Later ones are appended to its ChildNodes
                        // unless a child with the same FileOffset and size is already there, so a
                        // repeated run does not add the same child twice.
                        if (m_genericItemsDictList.TryGetValue(lBTreeDescFileOffset, out objExistingItem))
                        {
                            b1 = false;
                            if (objExistingItem.ChildNodes != null)
                            {
                                foreach (GenericItem objChild in objExistingItem.ChildNodes)
                                {
                                    if (objChild.FileOffset == objItem.FileOffset && objChild.size == objItem.size)
                                    {
                                        b1 = true;
                                        break;
                                    }
                                }
                            }

                            if (!b1)
                            {
                                if (objExistingItem.ChildNodes == null)
                                    objExistingItem.ChildNodes = new ArrayList();

                                objExistingItem.ChildNodes.Add(objItem);
                            }
                        }
                        else
                        {
                            m_genericItemsDictList.Add(objItem.Id, objItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception for one marker rejects only that marker; examples are a
                        // read past the end of a buffer, a failed unboxing or an invalid seek. The
                        // loop then continues with the next one.
                        m_arrBCTabCompMarkLst.RemoveAt(i);
                        continue;
                    }
                }

                // The count difference is the number of markers removed in this pass.
                iFinalMarkerCount = m_arrBCTabCompMarkLst.Count;
                m_objLogFile.Info("validateCompressibleBC : Compressible BC markers verified successfully; Initial Count = " + iInitialMarkerCount + " Final Count = " + iFinalMarkerCount + " Rejected Node = " + (iInitialMarkerCount - iFinalMarkerCount));
            }// End of try
            catch (Exception ex)
            {
                // Reached only by an exception outside the per-marker try. The list may then be
                // only partly filtered, and the caller sees false.
                m_objLogFile.Fatal("validateCompressibleBC : Exception validating compressible BC marker object; Exception : " + ex.Message);
                return false;
            }

            return true;
        }// End of private bool validateCompressibleBC()

        /// <summary>
        /// Validates BC markers in PST file for Normal Encryption Type.
        /// </summary>
        /// <returns>return true if object successfully validated otherwise false</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool validateNormalBC()
        {
            //Debug variables
            int iInitialMarkerCount = 0;
            int iFinalMarkerCount = 0;

            //Start of variables optimization
            int arrayCountVar = 0;
            int eIndex = 0;
            int iIndexEndPos = 0;
            int iItemOffset = 0;
            int iTrailerSize = 0;
            int lBlockID = 0;
            long lBlockSize = 0;
            long lIndexReadPos = 0;
            long lBTreeDescFileOffset = 0;
            long lBCHeaderLen = 0;
            long lReadSize = 0;
            //End of variables optimization

            int countToRead = 0;
            bool b1 = false;
            byte[] byteBuffer = null;
            System.IO.Stream strm = null;
            System.IO.BinaryReader arrayBinReader = null;

            try
            {
                //Debug
                iInitialMarkerCount = m_arrBCTabNormalMarkLst.Count;

                // Applies the same index, signature, trailer and item-offset checks as
                // validateCompressibleBC, but to undecoded bytes. One read of up to 0x2000 bytes
                // serves both the index and the trailer. Only the 64-bit trailer layout is
                // accepted. Accepted blocks are registered as BCNorType in the shared dictionary
                // by the same grouping rule.
                for (int i = m_arrBCTabNormalMarkLst.Count - 1; i >= 0; i--)
                {
                    // A stop request returns false at once, leaving the remaining entries below i
                    // unchecked.
                    if (m_StopFlag)
                        return false;

                    try
                    {
                        // All per-marker state is cleared first so that a rejected candidate
                        // cannot reuse values from the previous one.
                        byteBuffer = null;
                        strm = null;
                        arrayBinReader = null;
                        arrayCountVar = 0;
                        eIndex = 0;
                        countToRead = 0;
                        iIndexEndPos = 0;
                        iItemOffset = 0;
                        lBlockSize = 0;
                        lIndexReadPos = 0;
                        iTrailerSize = 0;
                        lBTreeDescFileOffset = 0;
                        lBlockID = 0;
                        lBCHeaderLen = 0;

                        //check pst file has full size limit in 64bits or not
                        if ((long)m_arrBCTabNormalMarkLst[i] - 2 < 0)
                        {
                            m_arrBCTabNormalMarkLst.RemoveAt(i);
                            continue;
                        }

                        // The read starts two bytes before the marker, and its size is 0x2000 or
                        // the remainder of the file counted from the marker. A marker past the end
                        // gives a negative size, and ReadBytes then throws into the per-marker
                        // catch.
                        m_fileStream.Position = (long)m_arrBCTabNormalMarkLst[i] - 2;
                        lReadSize = ((((long)m_arrBCTabNormalMarkLst[i] + 0x2000) < m_fileStream.Length) ? 0x2000 : (m_fileStream.Length - (long)m_arrBCTabNormalMarkLst[i]));
                        byteBuffer = m_BinaryReader.ReadBytes((int)lReadSize);

                        // A read that returns fewer bytes than requested means the block runs past
                        // the end of the file, so the marker is rejected.
                        if (byteBuffer.Length != lReadSize)
                        {
                            m_arrBCTabNormalMarkLst.RemoveAt(i);
                            continue;
                        }

                        strm = new System.IO.MemoryStream(byteBuffer);

                        if (strm == null)
                        {
                            m_arrBCTabNormalMarkLst.RemoveAt(i);
                            continue;
                        }

                        arrayBinReader = new System.IO.BinaryReader(strm);

                        if (arrayBinReader == null)
                        {
                            m_arrBCTabNormalMarkLst.RemoveAt(i);
                            continue;
                        }

                        strm.Position = 0;
                        // The first Int16 is the offset of the index area. It must be in
                        // 0..lReadSize - 8 so the count word and later reads start inside the
                        // buffer.
                        arrayCountVar = arrayBinReader.ReadInt16();

                        //avoid buffer overrun while reading.
                        if (arrayCountVar < 0 || arrayCountVar > (lReadSize - 2 - 6))
                        {
                            m_arrBCTabNormalMarkLst.RemoveAt(i);
                            continue;
                        }

                        strm.Position = arrayCountVar;
                        // The item count n at that offset must be at least 1 and fit in the
                        // remaining Int16 slots.
                        eIndex = arrayBinReader.ReadInt16();

                        //avoid buffer overrun while reading.
                        if (eIndex < 1 || eIndex > (lReadSize - arrayCountVar) / 2)
                        {
                            m_arrBCTabNormalMarkLst.RemoveAt(i);
                            continue;
                        }

                        // As in validateCompressibleBC, n+2 words follow the count word. For
                        // example, arrayCountVar 100 and n 3 put the signature at offset 110.
                        eIndex = eIndex + 2;
                        countToRead = (eIndex * 2);
                        iIndexEndPos = arrayCountVar + countToRead;

                        //avoid buffer overrun while reading.
                        if (iIndexEndPos < 0 || iIndexEndPos > lReadSize)
                        {
                            m_arrBCTabNormalMarkLst.RemoveAt(i);
                            continue;
                        }

                        // The signature must be arrayCountVar or arrayCountVar - 1.
                        strm.Position = iIndexEndPos;
                        lBlockID = arrayBinReader.ReadInt16();

                        // check signature
                        if (lBlockID != (arrayCountVar - 1) && lBlockID != arrayCountVar)
                        {
                            m_arrBCTabNormalMarkLst.RemoveAt(i);
                            continue;
                        }

                        // lIndexReadPos is the first byte after the signature. The rounding below
                        // places the 16-byte trailer at the end of the smallest multiple of 64
                        // bytes that holds lIndexReadPos + 16; for example, 114 gives lBCHeaderLen
                        // 176.
                        lIndexReadPos = (long)iIndexEndPos + 2;

                        // the block is aligned on a 64 byte boundary
                        lBlockSize = (lIndexReadPos + 16) / 64 + (((lIndexReadPos + 16) % 64 == 0) ? 0 : 1);
                        lBCHeaderLen = lBlockSize * 64 - 16;
                        strm.Position = lBCHeaderLen;
                        // The trailer must lie inside the 0x2000-byte buffer. If lBCHeaderLen + 16
                        // exceeds lReadSize, this read or the Int64 read below throws, and the
                        // catch rejects the marker.
                        iTrailerSize = arrayBinReader.ReadInt16();

                        //check that trailer size corresponds to the index end
                        if (iTrailerSize != lIndexReadPos)
                        {
                            m_arrBCTabNormalMarkLst.RemoveAt(i);
                            continue;
                        }

                        strm.Position = lBCHeaderLen + 8;
                        // The identifier is read only as Int64; this method has no fallback to a
                        // 32-bit trailer layout.
                        lBTreeDescFileOffset = arrayBinReader.ReadInt64(); //DescID of page or leaf child

                        // The n+2 item offsets start after the count word, and each must lie in
                        // 0..arrayCountVar; the last one read is the signature word.
                        strm.Position = arrayCountVar + 2;
                        b1 = false;

                        //Total items in current block
                        for (int j = 0; j < eIndex; j++)
                        {
                            iItemOffset = arrayBinReader.ReadInt16();

                            if (iItemOffset < 0 || iItemOffset > arrayCountVar)
                            {
                                b1 = true;
                                break;
                            }
                        }

                        if (b1)
                        {
                            m_arrBCTabNormalMarkLst.RemoveAt(i);
                            continue;
                        }

                        //Successfully validated BC block
                        GenericItem objItem = new GenericItem();
                        // The block start m - 2, the trailer identifier and the trailer size
                        // become the item's FileOffset, Id and size.
                        objItem.FileOffset = (long)m_arrBCTabNormalMarkLst[i] - 2;
                        objItem.Id = lBTreeDescFileOffset;
                        objItem.itemType = BlockType.BCNorType;
                        objItem.size = iTrailerSize;

                        GenericItem objExistingItem = null;

                        // A block whose identifier is already present becomes a child of that
                        // entry unless a child with the same FileOffset and size exists.
                        if (m_genericItemsDictList.TryGetValue(lBTreeDescFileOffset, out objExistingItem))
                        {
                            b1 = false;
                            if (objExistingItem.ChildNodes != null)
                            {
                                foreach (GenericItem objChild in objExistingItem.ChildNodes)
                                {
                                    if (objChild.FileOffset == objItem.FileOffset && objChild.size == objItem.size)
                                    {
                                        b1 = true;
                                        break;
                                    }
                                }
                            }

                            if (!b1)
                            {
                                if (objExistingItem.ChildNodes == null)
                                    objExistingItem.ChildNodes = new ArrayList();

                                objExistingItem.ChildNodes.Add(objItem);
                            }
                        }
                        else
                        {
                            m_genericItemsDictList.Add(objItem.Id, objItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception for this marker rejects it alone, and the loop goes on.
                        m_arrBCTabNormalMarkLst.RemoveAt(i);
                        continue;
                    }
                }

                iFinalMarkerCount = m_arrBCTabNormalMarkLst.Count;
                // The initial and final counts show how many normal markers were rejected.
                m_objLogFile.Info("validateNormalBC : Normal BC markers verified successfully; Initial Count = " + iInitialMarkerCount + " Final Count = " + iFinalMarkerCount + " Rejected Node = " + (iInitialMarkerCount - iFinalMarkerCount));
                return true;
            }// End of try
            catch (Exception ex)
            {
                // Only exceptions outside the per-marker try reach here, leaving the list possibly
                // only partly filtered.
                m_objLogFile.Fatal("validateNormalBC : Exception validating  Normal BC marker object; Exception : " + ex.Message);
                return false;
            }
        }// End of private bool validateNormalBC()

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool validatePMapNode()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool validateAMapNode()
        {
            return true;
        }

        /// <summary>
        /// Reads Desc Binary leaf node childs [Desc Leaf Nodes] 
        /// </summary>
        /// <param name="p_DictionaryList">Leaf node dictionary list</param>
        /// <param name="p_DNode">BTree Page node structure</param>
        /// <param name="p_binReader">Binary reader object</param>
        /// <param name="p_fileStrm">File Stream object</param>
        /// <returns>return true if successfully read child nodes otherwise false</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool readDescLeafNode(LeafNodeDictionary<long, BTreeDescLeafNode> p_DictionaryList, BtreeDescNode p_DNode, System.IO.BinaryReader p_binReader, System.IO.FileStream p_fileStrm)
        {
            // Reads up to p_DNode.ItemCount entries of 32 bytes each, starting at p_binReader's
            // current position: Int64 Id, Int64 DescID, Int64 ListID, Int32 ParentID and Int32
            // Unknown2. Each entry is merged into p_DictionaryList by Id. The caller must position
            // the reader at the first entry. FileOffset is taken from p_fileStrm.Position, so it
            // matches the entry only if p_binReader reads from p_fileStrm. replaceInfo carries the
            // values of an incoming entry that displaces a dictionary entry.
            BTreeDescLeafNode replaceInfo = new BTreeDescLeafNode();

            // A count below 0 or above 20 rejects the whole node before anything is read; the same
            // limit of 20 also caps the loop.
            if ((p_DictionaryList == null) || (p_binReader == null) || (p_fileStrm == null) || (p_DNode.ItemCount < 0)
                || (p_DNode.ItemCount > 20))
            {
                m_objLogFile.Fatal("readDescLeafNode : Some objects are uninitialized");
                return false;
            }

            try
            {
                for (int i = 0; ((i < 20) && (i < p_DNode.ItemCount)); i++)
                {
                    BTreeDescLeafNode item1 = new BTreeDescLeafNode();
                    // The position is taken before the entry's fields are read, so it is the
                    // entry's own start offset.
                    item1.FileOffset = p_fileStrm.Position;
                    item1.Id = p_binReader.ReadInt64();
                    item1.DescID = p_binReader.ReadInt64();
                    item1.ListID = p_binReader.ReadInt64();
                    item1.ParentID = p_binReader.ReadInt32();
                    item1.Unknown2 = p_binReader.ReadInt32();
                    item1.ChildNodes = null;

                    // Clearing the top and bottom bits leaves DescID and ListID non-negative and
                    // even; for example, 0x25 becomes 0x24.
                    item1.DescID = (item1.DescID & 0x7FFFFFFFFFFFFFFE);
                    item1.ListID = (item1.ListID & 0x7FFFFFFFFFFFFFFE);

                    //Successfully validated desc leaf node
                    if (item1.Id < 0x21 || item1.DescID < 0x04 || item1.ListID < 0x00 || item1.ParentID < 0x00)
                    {
                        // Entries with Id below 0x21, DescID below 4, or a negative ListID or
                        // ParentID are skipped. Their 32 bytes were already consumed, so the next
                        // entry is still read from the correct place.
                        continue;
                    }

                    BTreeDescLeafNode leafinfo;

                    // A new Id becomes a dictionary entry. A repeated Id becomes a child of the
                    // existing entry unless its DescID, ListID and ParentID match that entry or
                    // one of its children.
                    if (p_DictionaryList.TryGetValue(item1.Id, out leafinfo))
                    {
                        //overwrite if it is realy a duplicate node
                        bool b1 = false;
                        bool bReplaceInfoWithItem1 = false;

                        if ((leafinfo.DescID == item1.DescID)
                            && (leafinfo.ListID == item1.ListID)
                            && (leafinfo.ParentID == item1.ParentID))
                        {
                            b1 = true;
                        }

                        // If the new entry's DescID is larger, its values are kept so the
                        // dictionary entry ends up holding the larger DescID. The swap happens
                        // only when the entry is not a duplicate.
                        if (leafinfo.DescID < item1.DescID)
                        {
                            replaceInfo = new BTreeDescLeafNode();
                            replaceInfo.DescID = item1.DescID;
                            replaceInfo.ListID = item1.ListID;
                            replaceInfo.ParentID = item1.ParentID;
                            replaceInfo.FileOffset = item1.FileOffset;
                            replaceInfo.Unknown2 = item1.Unknown2;
                            bReplaceInfoWithItem1 = true;
                        }

                        // The children are searched only when the entry itself did not match, so
                        // duplicates are detected against both the entry and its children.
                        if (!b1)
                        {
                            if (leafinfo.ChildNodes != null)
                            {
                                foreach (BTreeDescLeafNode objChild in leafinfo.ChildNodes)
                                {
                                    if ((objChild.DescID == item1.DescID)
                                        && (objChild.ListID == item1.ListID)
                                        && (objChild.ParentID == item1.ParentID))
                                    {
                                        b1 = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!b1)
                        {
                            // Swap example: existing entry with DescID 0x24 and incoming DescID
                            // 0x44. The dictionary entry takes 0x44 and the incoming ListID,
                            // ParentID, FileOffset and Unknown2. The appended child carries the
                            // old 0x24 values. Id stays the same on both.
                            if (bReplaceInfoWithItem1)
                            {
                                if (replaceInfo != null)
                                {
                                    item1.DescID = leafinfo.DescID;
                                    item1.ListID = leafinfo.ListID;
                                    item1.ParentID = leafinfo.ParentID;
                                    item1.FileOffset = leafinfo.FileOffset;
                                    item1.Unknown2 = leafinfo.Unknown2;

                                    leafinfo.DescID = replaceInfo.DescID;
                                    leafinfo.ListID = replaceInfo.ListID;
                                    leafinfo.ParentID = replaceInfo.ParentID;
                                    leafinfo.FileOffset = replaceInfo.FileOffset;
                                    leafinfo.Unknown2 = replaceInfo.Unknown2;
                                }
                            }

                            // ChildNodes is created on first use, so it is null for an Id seen
                            // only once.
                            if (leafinfo.ChildNodes == null)
                                leafinfo.ChildNodes = new ArrayList();

                            leafinfo.ChildNodes.Add(item1);
                        }
                    }
                    else
                    {
                        // The first valid entry for an Id is stored as the entry itself, not
                        // wrapped.
                        p_DictionaryList.Add(item1.Id, item1);
                    }
                }
            }
            catch (Exception e)
            {
                // Any read failure, such as the reader hitting the end of the stream, returns
                // false. Entries merged before the failure stay in p_DictionaryList.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads Desc Binary leaf node childs [Desc Leaf Nodes] 
        /// </summary>
        /// <param name="p_DictionaryList">Leaf node dictionary list</param>
        /// <param name="p_DNode">BTree Page node structure</param>
        /// <param name="p_binReader">Binary reader object</param>
        /// <param name="p_fileStrm">File Stream object</param>
        /// <returns>return true if successfully read child nodes otherwise false</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool readDescLeafNode32bit(LeafNodeDictionary<long, BTreeDescLeafNode> p_DictionaryList, BtreeDescNode p_DNode, System.IO.BinaryReader p_binReader, System.IO.FileStream p_fileStrm)
        {
            // Performs the same validation and merge as readDescLeafNode. Entries are 16 bytes
            // each, four Int32 values for Id, DescID, ListID and ParentID, with up to 31 per node.
            // Unknown2 is set to 0 because this layout has no such field.
            BTreeDescLeafNode replaceInfo = new BTreeDescLeafNode();

            // A count below 0 or above 31 rejects the node before anything is read.
            if ((p_DictionaryList == null) || (p_binReader == null) || (p_fileStrm == null) || (p_DNode.ItemCount < 0)
                || (p_DNode.ItemCount > 31))
            {
                m_objLogFile.Fatal("readDescLeafNode : Some objects are uninitialized");
                return false;
            }

            try
            {
                for (int i = 0; ((i < 31) && (i < p_DNode.ItemCount)); i++)
                {
                    BTreeDescLeafNode item1 = new BTreeDescLeafNode();
                    // The position is taken before the entry's fields are read, so it is the
                    // entry's own start offset.
                    item1.FileOffset = p_fileStrm.Position;
                    item1.Id = p_binReader.ReadInt32();
                    item1.DescID = p_binReader.ReadInt32();
                    item1.ListID = p_binReader.ReadInt32();
                    item1.ParentID = p_binReader.ReadInt32();
                    item1.Unknown2 = 0;
                    item1.ChildNodes = null;

                    // DescID holds Int64 values (readDescLeafNode stores ReadInt64 results in it),
                    // so the Int32 read here is sign-extended first. Masking with 0xFFFFFFFE then
                    // keeps only the low 32 bits with bit 0 cleared. For example, -2 becomes
                    // 0xFFFFFFFFFFFFFFFE and then 0xFFFFFFFE, a large positive value.
                    item1.DescID = (item1.DescID & 0xFFFFFFFE);
                    item1.ListID = (item1.ListID & 0xFFFFFFFE);

                    //Successfully validated desc leaf node
                    if (item1.Id < 0x21 || item1.DescID < 0x04 || item1.ListID < 0x00 || item1.ParentID < 0x00)
                    {
                        // Id and ParentID are not masked, so negative Int32 values in them are
                        // skipped by this test. The entry's 16 bytes have already been consumed,
                        // so the next entry is still aligned.
                        continue;
                    }

                    BTreeDescLeafNode leafinfo;

                    // Merging follows readDescLeafNode: new Ids are added, repeated Ids become
                    // children unless they duplicate the entry or an existing child.
                    if (p_DictionaryList.TryGetValue(item1.Id, out leafinfo))
                    {
                        //overwrite if it is realy a duplicate node
                        bool b1 = false;
                        bool bReplaceInfoWithItem1 = false;

                        if ((leafinfo.DescID == item1.DescID)
                            && (leafinfo.ListID == item1.ListID)
                            && (leafinfo.ParentID == item1.ParentID))
                        {
                            b1 = true;
                        }

                        // A larger incoming DescID is saved in replaceInfo so that, if the entry
                        // is not a duplicate, the dictionary entry takes the newer values and the
                        // old ones move into the child.
                        if (leafinfo.DescID < item1.DescID)
                        {
                            replaceInfo = new BTreeDescLeafNode();
                            replaceInfo.DescID = item1.DescID;
                            replaceInfo.ListID = item1.ListID;
                            replaceInfo.ParentID = item1.ParentID;
                            replaceInfo.FileOffset = item1.FileOffset;
                            replaceInfo.Unknown2 = item1.Unknown2;
                            bReplaceInfoWithItem1 = true;
                        }

                        if (!b1)
                        {
                            if (leafinfo.ChildNodes != null)
                            {
                                foreach (BTreeDescLeafNode objChild in leafinfo.ChildNodes)
                                {
                                    if ((objChild.DescID == item1.DescID)
                                        && (objChild.ListID == item1.ListID)
                                        && (objChild.ParentID == item1.ParentID))
                                    {
                                        b1 = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // When not a duplicate, the entry and the incoming values swap if needed,
                        // and the incoming entry is then appended as a child.
                        if (!b1)
                        {
                            if (bReplaceInfoWithItem1)
                            {
                                if (replaceInfo != null)
                                {
                                    item1.DescID = leafinfo.DescID;
                                    item1.ListID = leafinfo.ListID;
                                    item1.ParentID = leafinfo.ParentID;
                                    item1.FileOffset = leafinfo.FileOffset;
                                    item1.Unknown2 = leafinfo.Unknown2;

                                    leafinfo.DescID = replaceInfo.DescID;
                                    leafinfo.ListID = replaceInfo.ListID;
                                    leafinfo.ParentID = replaceInfo.ParentID;
                                    leafinfo.FileOffset = replaceInfo.FileOffset;
                                    leafinfo.Unknown2 = replaceInfo.Unknown2;
                                }
                            }

                            if (leafinfo.ChildNodes == null)
                                leafinfo.ChildNodes = new ArrayList();

                            leafinfo.ChildNodes.Add(item1);
                        }
                    }
                    else
                    {
                        // A first occurrence of an Id is stored directly as the dictionary entry.
                        p_DictionaryList.Add(item1.Id, item1);
                    }
                }
            }
            catch (Exception e)
            {
                // On an exception, entries merged before it remain in p_DictionaryList. Only the
                // message is logged, without the stack trace.
                m_objLogFile.Fatal("readDescLeafNode : Exception reading desc leaf nodes childs; Exception : " + e.Message);
                return false;
            }

            return true;
        }
    }
}
