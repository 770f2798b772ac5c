/**
PSTReader32Bit
This class contains methods whick extracts datatables from messages.
**/
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;

/// <summary>
/// Namespace for Recovery.
/// </summary>
namespace PrinoVex.Recovery.Email
{
	/// <summary>
    /// PSTReader32Bit
	/// It contains methods to extract datatables.
	/// </summary>
    public partial class PSTReader32Bit : PSTReaderManager
    {
        /// <summary>
        /// function to read 7C rows
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <returns>true if contents are read properly from file</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool read7CRows(ref MessageItem p_contItemObj)
		{
			// The m_ names notwithstanding, these are locals. m_rgbMapData is reused: it first
			// holds the page with the 7C header, then the page with the b5 record, and finally
			// only the row bytes that the loop at the end walks.
			int    m_iRecordsCount  = 0;
			int    m_iBeginOffset   = 0;
			int    m_iEndOffset     = 0;
			int    m_iMapPageNo     = 0;
			int    m_iMapRecordNo   = 0;
			int    m_iRange         = 0;
			int    m_iElement       = 0;
			int    m_iJumper        = 0;
			int    m_iPageNo        = 0;
			int    m_iRecordNo      = 0;
			int    m_iValue         = 0;
			int	   m_iRows			= 0;
			byte[] m_rgbMapData     = null;
			// There are two stream and reader pairs. The first walks the row bytes. The second is
			// opened on another page whenever a cell points to data stored elsewhere, so resolving
			// a cell never moves the row reader.
			Stream m_strmMapRecord  = null;
			BinaryReader m_binMapRecord = null;
			Stream m_strmMapRecord1 = null;
			BinaryReader m_binMapRecord1 = null;

			// Any exception in the body is logged with the item's MapPageNo and MapRecordNo and
			// turns into false. This covers a read past the end of a page, a short cell, or a null
			// buffer.
			try
			{
				// Reading 7C heade from record
				if(p_contItemObj.Type == 0x7cec)
				{
					m_iMapPageNo     = 0;
					m_iMapRecordNo   = 0;
					
					// readRefValue fills the page index and the record index within that page from
					// the item's reference. The test below keeps both inside ByteArrPages,
					// PDataPages and that page's IndexArray before anything is read.
					readRefValue(p_contItemObj.RefValue,ref m_iMapPageNo,ref m_iMapRecordNo);
					
					m_iBeginOffset   = 0;
					m_iEndOffset     = 0;
					m_iRecordsCount  = 0;
					
					if(m_iMapPageNo >= 0 && m_iMapPageNo < p_contItemObj.ByteArrPages.Count 
						&& m_iMapPageNo < p_contItemObj.PDataPages.Count 
						&& m_iMapRecordNo >= 0 && m_iMapRecordNo < ((MessageItem.PageData)p_contItemObj.PDataPages[m_iMapPageNo]).IndexArray.Count)
					{
						m_rgbMapData = (byte[])p_contItemObj.ByteArrPages[m_iMapPageNo];
						m_strmMapRecord = new MemoryStream(m_rgbMapData);
						m_binMapRecord = new BinaryReader(m_strmMapRecord);
						
						p_contItemObj._7CHeader = new MessageItem._7CHeader_Or_TCINFO();
						var _7CHeader = p_contItemObj._7CHeader;
						
						// The IndexArray entry for a record is its start, used as an absolute
						// position in the page bytes.
						m_strmMapRecord.Position = 
							(int)((MessageItem.PageData)p_contItemObj.PDataPages[m_iMapPageNo]).IndexArray[m_iMapRecordNo];
						// The header is read in a fixed order of 22 bytes: signature, column
						// count, four 16-bit values in rgib, then three 32-bit references. Below,
						// rgib[2] is the largest accepted column offset and rgib[3] is the width
						// of one row in bytes.
						_7CHeader.Signature = m_binMapRecord.ReadByte();
                        _7CHeader.ColsCount = m_binMapRecord.ReadByte();
						_7CHeader.rgib = new short[4];
						_7CHeader.rgib[0] = m_binMapRecord.ReadInt16();
						_7CHeader.rgib[1] = m_binMapRecord.ReadInt16();
						_7CHeader.rgib[2] = m_binMapRecord.ReadInt16();
						_7CHeader.rgib[3] = m_binMapRecord.ReadInt16();
						_7CHeader.b5Offset_Or_HidRowIndex = m_binMapRecord.ReadInt32();
						_7CHeader.Index2Offset_Or_HnidRows = m_binMapRecord.ReadInt32();
						_7CHeader.unknown_Or_HidIndex = m_binMapRecord.ReadInt32();
						
						// The whole header is read and stored on the item before the signature is
						// checked. A first byte other than 0x7c ends the method before _7CColumns
						// is replaced.
						if(_7CHeader.Signature != 0x7c)
						{
							return false;
						}
					
						// Reading Columns
						p_contItemObj._7CColumns = new ArrayList();
						var _7CColumns = p_contItemObj._7CColumns;
						// Each column descriptor takes 8 bytes: RefType, ItemType and DataOffset
						// as 16-bit values, then Size and CEB as single bytes. ColsCount is a
						// byte, so at most 255 descriptors are read.
						for(m_iElement=0;m_iElement < _7CHeader.ColsCount; m_iElement++)
						{
							MessageItem._7CCol_Or_TCOLDESC _7CCol = new MessageItem._7CCol_Or_TCOLDESC();
							_7CCol.RefType    = m_binMapRecord.ReadInt16();
							_7CCol.ItemType    = m_binMapRecord.ReadInt16();
							_7CCol.DataOffset = m_binMapRecord.ReadInt16();
							_7CCol.Size       = m_binMapRecord.ReadByte();
							_7CCol.CEB        = m_binMapRecord.ReadByte();
							// A descriptor whose DataOffset is above rgib[2] is still read, which
							// keeps the reader aligned on the next one, but it is not kept. Only
							// kept columns produce cells in the rows.
							if(_7CCol.DataOffset <= _7CHeader.rgib[2])
							{
								_7CColumns.Add(_7CCol);
							}
						}
						
						// Reading 7C Row values from File	
						readRefValue(_7CHeader.b5Offset_Or_HidRowIndex,ref m_iPageNo,ref m_iRecordNo);
						
					
						// The b5 record is found through b5Offset_Or_HidRowIndex. If that
						// reference is out of range, nothing is read and b5HeaderObj keeps
						// whatever Type it already had.
						if(m_iPageNo >= 0 && m_iPageNo < p_contItemObj.ByteArrPages.Count 
							&& m_iRecordNo >= 0 && m_iRecordNo < ((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray.Count)
						{
							m_rgbMapData = (byte[])p_contItemObj.ByteArrPages[m_iPageNo];
							m_strmMapRecord = new MemoryStream(m_rgbMapData);
							m_binMapRecord = new BinaryReader(m_strmMapRecord);
						
							m_strmMapRecord.Position = 
								(int)((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray[m_iRecordNo];
						
							// The b5 header is four single bytes followed by a 32-bit reference.
							p_contItemObj.b5HeaderObj.Type = m_binMapRecord.ReadByte();
							p_contItemObj.b5HeaderObj.IdentifierSize = m_binMapRecord.ReadByte();
							p_contItemObj.b5HeaderObj.ValueSize = m_binMapRecord.ReadByte();
							p_contItemObj.b5HeaderObj.Level = m_binMapRecord.ReadByte();
							p_contItemObj.b5HeaderObj.RefValue = m_binMapRecord.ReadInt32();
						}
						
						
						// The row data is read only when the record just loaded has type 0xb5.
						if(p_contItemObj.b5HeaderObj.Type != 0xb5)
						{
							return false;
						}
						
						// After this reset, m_rgbMapData is non-null only if a branch below loads
						// the row bytes. A record index out of range in the page branch leaves it
						// null; the constructor at the end then throws and the method returns
						// false.
						m_iBeginOffset   = 0;
						m_iEndOffset     = 0;
						m_rgbMapData     = null;
						m_strmMapRecord  = null;
						m_binMapRecord   = null;
						// Reading rows using Hnid or rows pointed by hnid
						if(p_contItemObj._7CHeader.Index2Offset_Or_HnidRows == 0)
						{
							// A zero Index2Offset_Or_HnidRows means there is no row data. The
							// method returns true and leaves _7CRows as it was.
							return true;
						}
						
						// The resolved page and record are stored in the item's own MapPageNo and
						// MapRecordNo, which the catch also prints.
						readRefValue(
                            p_contItemObj._7CHeader.Index2Offset_Or_HnidRows,ref p_contItemObj.MapPageNo,ref p_contItemObj.MapRecordNo);

                        // When the low five bits are all set, the full reference is a key into
                        // ListDNodesItemsData and the rows are that node's RawData. A missing key
                        // gives false.
                        if ((p_contItemObj._7CHeader.Index2Offset_Or_HnidRows & 0x1F) == 31)
                        {
                            MessageItem.ListDNodeItem _7cListDNodeItem;
                            if (p_contItemObj.ListDNodesItemsData.TryGetValue(p_contItemObj._7CHeader.Index2Offset_Or_HnidRows
                                , out _7cListDNodeItem))
                            {
                                m_rgbMapData = _7cListDNodeItem.RawData;
                            }
                            else 
                            {
                                return false;
                            }
                        }
                        else if ((p_contItemObj._7CHeader.Index2Offset_Or_HnidRows & 0x1F) != 31 &&
                            p_contItemObj.MapPageNo >= 0 && p_contItemObj.MapPageNo < p_contItemObj.ByteArrPages.Count
                            && p_contItemObj.MapPageNo < p_contItemObj.PDataPages.Count)
                        {
                            if (p_contItemObj.MapRecordNo >= 0 && p_contItemObj.MapRecordNo
                                < ((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray.Count)
                            {
                                m_iRange = 0;
                                m_iBeginOffset = 0;
                                m_iEndOffset = 0;

                                // The row bytes span from this record's start to the next record's
                                // start. For example, offsets 0x40 and 0x100 give a 0xC0-byte
                                // copy. For the last record in a page, m_iEndOffset stays 0, the
                                // range is negative and the check below returns false.
                                m_iBeginOffset = (int)((MessageItem.PageData)p_contItemObj.PDataPages
                                   [p_contItemObj.MapPageNo]).IndexArray[p_contItemObj.MapRecordNo];

                                if ((p_contItemObj.MapRecordNo + 1) < ((MessageItem.PageData)p_contItemObj.PDataPages
                                    [p_contItemObj.MapPageNo]).IndexArray.Count)
                                {
                                    m_iEndOffset = (int)((MessageItem.PageData)p_contItemObj.PDataPages
                                        [p_contItemObj.MapPageNo]).IndexArray[p_contItemObj.MapRecordNo + 1];
                                }

                                m_iRange = m_iEndOffset - m_iBeginOffset;

                                // This also rejects a range that would run past the end of the
                                // page, so Array.Copy never reads outside it.
                                if (m_iRange <= 0 ||
                                    m_iBeginOffset + m_iRange > ((byte[])p_contItemObj.ByteArrPages[p_contItemObj.MapPageNo]).Length)
                                {
                                    return false;
                                }

                                m_rgbMapData = new byte[m_iRange];
                                Array.Copy((byte[])p_contItemObj.ByteArrPages[p_contItemObj.MapPageNo], m_iBeginOffset,
                                    m_rgbMapData, 0, m_iRange);
                            }
                        }
                        else
                        {
                            return false;
                        }
					}
				}
				// An empty row buffer gives false rather than a table with no rows.
				if (m_rgbMapData != null && m_rgbMapData.Length <= 0)
				{
					return false;
				}
				else
				{
					m_strmMapRecord = new MemoryStream(m_rgbMapData);
					m_binMapRecord = new BinaryReader(m_strmMapRecord);
					// The row count is the buffer length divided by the row width rgib[3], rounded
					// down. For example, 100 bytes with rgib[3] = 24 give 4 rows, and the last 4
					// bytes are ignored. A width of 0 throws DivideByZeroException and the catch
					// returns false.
					m_iRows = m_rgbMapData.Length / (p_contItemObj._7CHeader.rgib[3]);
					// _7CRows becomes a list with one ArrayList of _7CDataElement per row.
					p_contItemObj._7CRows = new ArrayList();
					var _7CRows = p_contItemObj._7CRows;
					// Reading Values
					for(m_iJumper = 0; m_iJumper < m_iRows; m_iJumper++)
					{
						ArrayList _7CCells = new ArrayList();
						foreach(MessageItem._7CCol_Or_TCOLDESC _7CCol in p_contItemObj._7CColumns)
						{
							// Each cell is read at an absolute position: column offset plus row
							// index times row width. For example, DataOffset 8 in row 2 with width
							// 24 gives position 56. Because of this seek, the order of columns
							// does not matter.
							m_strmMapRecord.Seek((_7CCol.DataOffset + (m_iJumper * p_contItemObj._7CHeader.rgib[3]))
								,SeekOrigin.Begin);
							MessageItem._7CDataElement _7CElement = new MessageItem._7CDataElement();
							_7CElement.RefType    = _7CCol.RefType;
							_7CElement.ItemType    = _7CCol.ItemType;
							// Data starts as an empty array, so a cell whose type matches neither
							// list below still carries a non-null, empty Data.
							_7CElement.Data   = new byte[0];
							// Only columns with Size above zero add a cell, since the Add sits
							// inside this test. A row can therefore hold fewer cells than
							// _7CColumns has entries, and cell positions then no longer match
							// column positions.
							if(_7CCol.Size > 0)
							{
								// For these types the cell holds a reference, not the value. The
								// first four bytes of the cell are taken as the reference. A Size
								// under 4 makes BitConverter.ToInt32 throw, and the whole read
								// returns false.
								if(
									_7CElement.RefType == 0x0D || 
									_7CElement.RefType == 0x1E || 
									_7CElement.RefType == 0x1F || 
									_7CElement.RefType == 0x48 ||
									_7CElement.RefType == 0x102 ||
									_7CElement.RefType == 0x1003 ||
									_7CElement.RefType == 0x1006 ||
									_7CElement.RefType == 0x101e || 
									_7CElement.RefType == 0x1102)
								{
									m_iPageNo = 0;
									m_iRecordNo = 0;
									
									_7CElement.Data = m_binMapRecord.ReadBytes((int)_7CCol.Size);
									m_iValue = BitConverter.ToInt32(_7CElement.Data,0);
									readRefValue(m_iValue,ref m_iPageNo,ref m_iRecordNo);

									// If the reference resolves to a record, Data is replaced by
									// that record's bytes up to the next record's start. Otherwise
									// Data keeps the raw cell bytes, that is, the reference
									// itself.
									if(m_iPageNo >= 0 && m_iPageNo < p_contItemObj.ByteArrPages.Count 
										&& m_iPageNo < p_contItemObj.PDataPages.Count 
										)
									{
										m_strmMapRecord1 = new MemoryStream(
											(byte[])p_contItemObj.ByteArrPages[m_iPageNo]);
										m_binMapRecord1 = new BinaryReader(m_strmMapRecord1);
										if(m_iRecordNo >= 0 && m_iRecordNo < 
											((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray.Count)
										{
                                            m_iBeginOffset = (int)((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray[m_iRecordNo];
                                            // The last record of a page has no following entry,
                                            // so its end equals its start and the cell is empty.
                                            m_iEndOffset = m_iBeginOffset;
                                            if ((m_iRecordNo + 1) < ((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray.Count)
                                            {
                                                m_iEndOffset = (int)((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray[m_iRecordNo + 1];
                                            }
											
											// For the last record of a page the range is 0 and
											// ReadBytes gives an empty array. A range past the end
											// of the page gives fewer bytes rather than an
											// exception.
											m_iRange = m_iEndOffset - m_iBeginOffset;
											m_strmMapRecord1.Seek(m_iBeginOffset,SeekOrigin.Begin);
											_7CElement.Data = m_binMapRecord1.ReadBytes(m_iRange);  
										}
									}
								}
								else if(
									_7CElement.RefType == 0x02 || 
									_7CElement.RefType == 0x03 || 
									_7CElement.RefType == 0x04 || 
									_7CElement.RefType == 0x05 || 
									_7CElement.RefType == 0x06 ||
									_7CElement.RefType == 0x07 ||
									_7CElement.RefType == 0x0A ||
									_7CElement.RefType == 0x0B||
									_7CElement.RefType == 0x14 ||									
									_7CElement.RefType == 0x40)
								{
									// These types are stored inline in the row, so the Size bytes
									// are the value itself. Only when Size exceeds 8 are they
									// treated as a reference and resolved the same way as above.
									// For example, a 0x03 column of Size 4 keeps its 4 bytes as
									// read.
									_7CElement.Data = m_binMapRecord.ReadBytes((int)_7CCol.Size);
									if(_7CCol.Size > 0x08)
									{
										m_iPageNo = 0;
										m_iRecordNo = 0;
										m_iValue = BitConverter.ToInt32(_7CElement.Data,0);
										readRefValue(m_iValue,ref m_iPageNo,ref m_iRecordNo);

										if(m_iPageNo >= 0 && m_iPageNo < p_contItemObj.ByteArrPages.Count 
											&& m_iPageNo < p_contItemObj.PDataPages.Count 
											)
										{
											m_strmMapRecord1 = new MemoryStream(
												(byte[])p_contItemObj.ByteArrPages[m_iPageNo]);
											m_binMapRecord1 = new BinaryReader(m_strmMapRecord1);
											if(m_iRecordNo >= 0 && m_iRecordNo <
												((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray.Count)
											{
                                                m_iBeginOffset = (int)((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray[m_iRecordNo];
                                                // Same as the variable-size branch: the last record
                                                // of a page has no following entry, and its range
                                                // is empty.
                                                m_iEndOffset = m_iBeginOffset;
                                                if ((m_iRecordNo + 1) < ((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray.Count)
                                                {
                                                    m_iEndOffset = (int)((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray[m_iRecordNo + 1];
                                                }
												
												m_iRange = m_iEndOffset - m_iBeginOffset;
												m_strmMapRecord1.Seek(m_iBeginOffset,SeekOrigin.Begin);
												_7CElement.Data = m_binMapRecord1.ReadBytes(m_iRange);  
											}
										}	
									}
								}
								_7CCells.Add(_7CElement);
							}
						}
						_7CRows.Add(_7CCells);
					}
					// Returns true even when the buffer was shorter than one row and no rows were
					// produced.
					return true;
				}
			}
			catch(Exception exp)
			{
                m_objLogFile.Fatal("readMappingRecord : Exception reading Map record(MapPageNo,MapRecordNo)=(" + p_contItemObj.MapPageNo.ToString() +
                       "," + p_contItemObj.MapRecordNo.ToString() + "); Exception : " + exp.Message);
				return false;
			}
		}

        /// <summary>
        /// function to read row values
        /// </summary>
        /// <param name="p_iMailItemType">mail item type determined from the record</param>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <returns>true if file contents are read properly</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool readMappingRecord(ref int p_iMailItemType,ref MessageItem p_contItemObj)
        {
			int m_iRecordsCount  = 0;
			int m_iBeginOffset   = 0;
			int m_iEndOffset     = 0;
			int m_iValue         = 0;
			byte[] m_rgbMapData  = null;
			Stream m_strmMapRecord = null;
			BinaryReader m_binMapRecord = null;
			// m_stmOutFile is opened only for the debug dump and stays null otherwise. Every write
			// to it checks for null first.
			StreamWriter m_stmOutFile = null;
			try
			{
				// The page must exist in both ByteArrPages and PDataPages, or the method returns
				// false.
				if (p_contItemObj.MapPageNo >= 0 && p_contItemObj.MapPageNo < p_contItemObj.ByteArrPages.Count
					&& p_contItemObj.MapPageNo < p_contItemObj.PDataPages.Count)
				{
					// The record index must be above zero. If it is 0 or past the end, nothing is
					// read and DataItems is not replaced, yet the method still returns true.
					if (p_contItemObj.MapRecordNo > 0 && p_contItemObj.MapRecordNo < ((MessageItem.PageData)
						p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray.Count)
					{
						m_rgbMapData = (byte[])p_contItemObj.ByteArrPages[p_contItemObj.MapPageNo];
						m_strmMapRecord = new MemoryStream(m_rgbMapData);
						m_binMapRecord = new BinaryReader(m_strmMapRecord);
						m_iRecordsCount = 0;
						m_iBeginOffset = 0;
						m_iEndOffset = 0;


						// The entries run from this record's start to the next record's start, and
						// reading begins at the start.
						m_strmMapRecord.Position = (int)((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray[p_contItemObj.MapRecordNo];
						m_iBeginOffset = (int)((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray[p_contItemObj.MapRecordNo];

						if ((p_contItemObj.MapRecordNo + 1) < ((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray.Count)
						{
							m_iEndOffset = (int)((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray[p_contItemObj.MapRecordNo + 1];
						}

						// Each entry is 8 bytes, so the count is the span divided by 8, rounded
						// down. For example, begin 0x200 and end 0x260 give 12 entries. For the
						// last record in a page, m_iEndOffset stays 0, the count is negative and
						// the loop does not run, leaving DataItems empty.
						m_iRecordsCount = (m_iEndOffset - m_iBeginOffset) / 0x8;
						p_contItemObj.DataItems = new ArrayList();
						m_stmOutFile = null;
						#region "First Pass to Determine item type"

						// open Write File if directory exists
						if (Directory.Exists(@"c:\Prinovex-Debug-Point-AddressBook"))
						{
							// The CSV dump happens only when this fixed directory exists, and the
							// file name joins FileOffset, IndexOffset and Size in hex. A failure
							// to create the file is swallowed, and the read goes on without the
							// dump.
							try
							{
								string strDebugFile = @"C:\Prinovex-Debug-Point-AddressBook\temp_MapRecord" + p_contItemObj.FileOffset.ToString("x") 
                                    + p_contItemObj.IndexOffset.ToString("x") + p_contItemObj.Size.ToString("x") + ".csv";
								FileInfo fnfDataSource = new FileInfo(strDebugFile);
								m_stmOutFile = fnfDataSource.CreateText();
							}
							catch(Exception)
							{
							}
							if(m_stmOutFile != null)
							{
								m_stmOutFile.WriteLine("index,itemType, refType, itemSize");
							}
						}
						// The mail item type is reset before the scan. It stays 0 unless an entry
						// with ItemType 0x1A is found; with several such entries, the last one
						// decides.
						p_iMailItemType = 0;
						
						for (int i = 0; i < m_iRecordsCount; i++)
						{
							m_iBeginOffset = 0;
							m_iEndOffset = 0;
							// Each entry is a 16-bit ItemType, a 16-bit RefType and a 32-bit
							// RefValue, read in that order. ItemNo is the entry's index within the
							// record.
							MessageItem.listdata data = new MessageItem.listdata();
							data.ItemNo = (short)(i & 0xFFFF);
							data.ItemType = (short)(m_binMapRecord.ReadInt16() & 0xFFFF);
							data.RefType = (short)(m_binMapRecord.ReadInt16() & 0xFFFF);
							m_iValue = (int)(m_binMapRecord.ReadInt32() & 0xFFFFFFFF);
							data.RefValue = m_iValue;
							p_contItemObj.DataItems.Add(data);

							//writing debug data
							if(m_stmOutFile != null)
							{
								// The CSV numbers rows from 1, while ItemNo starts at 0.
								m_stmOutFile.WriteLine(string.Format("{0},{1},{2},{3}",i+1,data.ItemType.ToString("x"),data.RefType.ToString("x"),m_iValue.ToString("x")));
							}

							// An entry with ItemType 0x1A is resolved at once through getItemValue
							// while the scan is still running, and its text is mapped to the item
							// type.
							if (data.ItemType == 0x1A)
							{
								getMailItemType(ref p_iMailItemType,ref p_contItemObj,ref data);
							}
						}
						if(m_stmOutFile != null)
						{
							m_stmOutFile.Close();
						}
						#endregion
					}
				}
				else
				{
					return false;
				}
				return true;
			}
			catch(Exception exp)
			{
                m_objLogFile.Fatal("readMappingRecord : Exception reading Map record(MapPageNo,MapRecordNo)=(" + p_contItemObj.MapPageNo.ToString() +
                       "," + p_contItemObj.MapRecordNo.ToString() + "); Exception : " + exp.Message);
				return false;
			}
		}
        
        /// <summary>
        /// Function to get the mail item type of the PST mail item
        /// </summary>
        /// <param name="p_iMailItemType">mailitem type determined from the message class</param>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="data">List_Data object</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void getMailItemType(ref int p_iMailItemType,ref MessageItem p_contItemObj,ref MessageItem.listdata data)
        {
			string strValue  = string.Empty;
			object objValue = new object();
			// The type is reset to 0 so that any failure below leaves 0 and not a value from an
			// earlier call.
			p_iMailItemType = 0;
			try
			{
				// getItemValue first sets objValue to null, then to a string for most types or to
				// a byte array for 0x102.
				getItemValue(ref p_contItemObj,ref data,ref objValue);
				// A byte-array value makes this cast throw, and the empty catch then leaves the
				// type at 0. A null value passes the cast and, like any string without a case,
				// reaches default.
				strValue = (string)objValue;
				// The match is exact and case-sensitive. For example, "IPM.Contact" gives 1, but
				// "IPM.Note" or "IPM.Contact.Custom" gives 4.
				switch(strValue)
				{
					case "IPM.Contact":
						p_iMailItemType = 1;
						break;
					case "IPM.Appointment":
						p_iMailItemType = 2;
						break;
					case "IPM.Activity":
                        p_iMailItemType = 13;
						break;
					case "IPM.DistList":
						p_iMailItemType = 3;
						break;
                    case "IPM.StickyNote":
                        p_iMailItemType = 5;
                        break;
                    case "IPM.Task":
                        p_iMailItemType = 6;
                        break;
					default:
						p_iMailItemType = 4;
						break;
				}
			}
			catch(Exception)
			{
			}
		}
        
        /// <summary>
        /// Function to get Item value
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="p_data">List_Data object to be read</param>
        /// <param name="p_Value">value to be returned</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void getItemValue(ref MessageItem p_contItemObj,ref MessageItem.listdata p_data,ref object p_Value)
        {
			string strValue = string.Empty;
			// p_Value starts as null, and a RefType that no branch handles leaves it null.
			p_Value = null;
			
			try
			{
				// Types 0x02, 0x03 and 0x0A are taken from RefValue itself as decimal text, with
				// no further read. For example, RefValue 42 gives "42".
				if(p_data.RefType == 0x02)
				{
					p_Value = p_data.RefValue.ToString();
				}
				else if(p_data.RefType == 0x03)
				{
					p_Value = p_data.RefValue.ToString();
				}
				else if (p_data.RefType == 0x04)
				{
					// The remaining types go to helpers that resolve RefValue to stored bytes
					// through readRefValuefull and hand back text.
					getFloatSingleValue(ref p_contItemObj,ref p_data,ref strValue);
					p_Value = strValue;
				}
				else if (p_data.RefType == 0x05)
				{
					getFloatDoubleValue(ref p_contItemObj,ref p_data,ref strValue);
					p_Value = strValue;
				}
				else if (p_data.RefType == 0x06)
				{
					getInt64Value(ref p_contItemObj,ref p_data,ref strValue);
					p_Value = strValue;
				}
				else if (p_data.RefType == 0x07)
				{
					getTimeAppValue(ref p_contItemObj,ref p_data,ref strValue);
					p_Value = strValue;
				}
				else if (p_data.RefType == 0x0A)
				{
					p_Value = p_data.RefValue.ToString();
				}
				else if (p_data.RefType == 0x0B)
				{
					// Type 0x0B uses only the lowest bit of RefValue: 0x01 or 0x0101 gives "1",
					// while 0x00 or 0x10 gives "0".
					if((p_data.RefValue & 0x01) == 0x01)
					{
						strValue = "1";
					}
					else
					{
						strValue = "0";
					}
					p_Value = strValue;
				}
				else if (p_data.RefType == 0x14)
				{
					getUInt64Value(ref p_contItemObj,ref p_data,ref strValue);
					p_Value = strValue;
				}
				else if (p_data.RefType == 0x1E)
				{
					getStringValue(ref p_contItemObj,ref p_data,ref strValue);
					p_Value = strValue;
				}
				else if (p_data.RefType == 0x1F)
				{
					getUnicodeStringValue(ref p_contItemObj,ref p_data,ref strValue);
					p_Value = strValue;
				}
				else if (p_data.RefType == 0x40)
				{
					getSystemTimeValue(ref p_contItemObj,ref p_data,ref strValue);
					p_Value = strValue;
				}
				else if (p_data.RefType == 0x48)
				{
					getGUIDValue(ref p_contItemObj,ref p_data,ref strValue);
					p_Value = strValue;
				}
				else if (p_data.RefType == 0x102)
				{
					// Type 0x102 is the only branch that yields a byte array instead of a string.
					byte[] arrBuffer = new byte[0];
					getBinaryValue(ref p_contItemObj,ref p_data,ref arrBuffer);
					p_Value = arrBuffer;
				}
				else if((p_data.RefType & 0x1000) == 0x1000)
				{
					getMultiValue(ref p_contItemObj,ref p_data,ref strValue);
					p_Value = strValue;
				}
			}
			catch (Exception exp)
			{
                // On failure, PageNo, BeginOffset and RefValue in hex are logged with the stack
                // trace, and the value becomes an empty string rather than null.
                string strExpData = "Page No = " + p_data.PageNo.ToString();
                strExpData += ", Begin Offset = " + p_data.BeginOffset.ToString();
                strExpData += ", RefValue = " + p_data.RefValue.ToString("x");
                m_objLogFile.Fatal("getItemValue : Exception reading item value; param(" + strExpData + "); Exception : " + exp.Message);
                m_objLogFile.Fatal(exp.StackTrace);
				p_Value = string.Empty;
			}
		}
		
		/// <summary>
        /// Function to get the Reference Value
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="p_data">List_Data object to be read</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void readRefValuefull(ref MessageItem p_contItemObj,ref MessageItem.listdata p_data)
        {
			// With the low four bits all set, RefValue is a key into ListDNodesItemsData. The
			// node's RawData becomes Data and its length becomes ItemSize. A null dictionary or a
			// missing key leaves p_data unchanged, and a null RawData gives ItemSize 0.
			if((p_data.RefValue & 0x0F) == 0x0F)
			{
				//fill from list Node
				MessageItem.ListDNodeItem _BTNode = new MessageItem.ListDNodeItem();
				if(p_contItemObj.ListDNodesItemsData != null
                    && p_contItemObj.ListDNodesItemsData.TryGetValue(p_data.RefValue,out _BTNode))
				{
					p_data.ItemSize = 0;
                    if (_BTNode.RawData != null)
					{
                        p_data.ItemSize = _BTNode.RawData.Length;
                        p_data.Data = _BTNode.RawData;
					}
				}
			}
			else if(p_data.RefValue != 0)
			{
				// Both indexes start at -1, so they fail the range tests below if readRefValue
				// leaves them unset.
				int m_iPageNo		 = -1;
				int m_iRecordNo		 = -1;
				int m_iBeginOffset   = 0;
				int m_iEndOffset     = 0;
				
				readRefValue(p_data.RefValue,ref m_iPageNo,ref m_iRecordNo);
				
				if (m_iPageNo >= 0 && m_iPageNo < p_contItemObj.PDataPages.Count)
				{
					if (m_iRecordNo >= 0 && m_iRecordNo <
						((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray.Count)
					{
						// The value runs from this record's start to the next record's start. For
						// the last record of a page, the end equals the start and the size comes
						// out as 0.
						m_iBeginOffset = (int)((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray[m_iRecordNo];
						m_iEndOffset = m_iBeginOffset;
						if ((m_iRecordNo + 1) < ((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray.Count)
						{
							m_iEndOffset = (int)((MessageItem.PageData)p_contItemObj.PDataPages[m_iPageNo]).IndexArray[m_iRecordNo + 1];
						}
					}
					// PageNo is set whenever the page is in range, even if the record is not;
					// BeginOffset is then 0.
					p_data.PageNo = (short)m_iPageNo;
				}
				// BeginOffset is always written in this branch, as 0 when the page or record is
				// out of range.
				p_data.BeginOffset = m_iBeginOffset;
				// For example, begin 0x80 and end 0x98 give ItemSize 24. Data is not touched in
				// this branch, so callers tell page-backed values from list-node values by Data
				// being null.
				if(m_iEndOffset > m_iBeginOffset)
				{
					p_data.ItemSize = m_iEndOffset - m_iBeginOffset;
				}
				else
				{
					p_data.ItemSize = 0;
				}
			}
			else
			{
				// A zero reference sets Data to null, while PageNo, BeginOffset and ItemSize keep
				// whatever they held before.
				p_data.Data = null;
			}
		}
		
		
		/// <summary>
        /// Function to convert RawData to FloatSingle data
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="p_data">List_Data object from where the ItemValue has to be read</param>
        /// <param name="p_strValue">value extracted</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void getFloatSingleValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
			try
			{
				float m_flResult = 0;
				p_strValue = string.Empty;
				
				readRefValuefull(ref p_contItemObj,ref p_data);
				// The 4 bytes are read from the page only when no list-node data was loaded and at
				// least one byte follows the value within the page. Otherwise the result stays 0
				// and the text is "0".
				if(p_data.Data == null && p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count 
					&& p_data.BeginOffset >= 0 && (p_data.BeginOffset+4) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
				{
					m_flResult = BitConverter.ToSingle((byte[])p_contItemObj.ByteArrPages[p_data.PageNo],(int)p_data.BeginOffset);
				}
				// ToString uses the current culture, so the decimal separator follows the thread's
				// culture.
				p_strValue = m_flResult.ToString();
			}
			catch (Exception exp)
			{
				// Errors are logged, and p_strValue keeps the empty string set above.
				m_objLogFile.Fatal(exp.Message);
                m_objLogFile.Fatal(exp.StackTrace);
			}
		}
		
		/// <summary>
        /// Function to convert RawData to FloatDouble data
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="p_data">List_Data object from where the ItemValue has to be read</param>
        /// <param name="p_strValue">value extracted</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void getFloatDoubleValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
			try
			{
				double m_dbResult = 0;
				p_strValue = string.Empty;
				
				readRefValuefull(ref p_contItemObj,ref p_data);
				// Same rule as the single-precision reader, with 8 bytes. A list-node value or an
				// out-of-range offset gives "0".
				if(p_data.Data == null &&  p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count 
					&& p_data.BeginOffset >= 0 && (p_data.BeginOffset+8) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
				{
					m_dbResult = BitConverter.ToDouble((byte[])p_contItemObj.ByteArrPages[p_data.PageNo],(int)p_data.BeginOffset);
				}
				p_strValue = m_dbResult.ToString();
			}
			catch (Exception exp)
			{
				m_objLogFile.Fatal(exp.Message);
                m_objLogFile.Fatal(exp.StackTrace);
			}
		}
		
		/// <summary>
        /// Function to convert RawData to Int64 data
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="p_data">List_Data object from where the ItemValue has to be read</param>
        /// <param name="p_strValue">value extracted</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void getInt64Value(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
			try
			{
				// Unlike the float readers, p_strValue is not cleared first, so an exception
				// leaves the caller's earlier string in place.
				long m_lngResult = 0;
				readRefValuefull(ref p_contItemObj,ref p_data);
				if(p_data.Data == null && p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count 
					&& p_data.BeginOffset >= 0 && (p_data.BeginOffset+8) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
				{
					m_lngResult = BitConverter.ToInt64((byte[])p_contItemObj.ByteArrPages[p_data.PageNo],(int)p_data.BeginOffset);
				}
				p_strValue = m_lngResult.ToString();
			}
			catch (Exception exp)
			{
				m_objLogFile.Fatal(exp.Message);
                m_objLogFile.Fatal(exp.StackTrace);
			}
		}
		
		/// <summary>
        /// Function to convert RawData to time data
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="p_data">List_Data object from where the ItemValue has to be read</param>
        /// <param name="p_strValue">value extracted</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void getTimeAppValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
			// The 8 bytes are an OLE automation date, that is, days since the epoch with the
			// fraction as time of day. For example, 1.5 gives noon on the day after the epoch.
			double m_dbResult = 0;
			readRefValuefull(ref p_contItemObj,ref p_data);
			if(p_data.Data == null &&  p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count 
				&& p_data.BeginOffset >= 0 && (p_data.BeginOffset+8) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
			{
				m_dbResult = BitConverter.ToDouble((byte[])p_contItemObj.ByteArrPages[p_data.PageNo],(int)p_data.BeginOffset);
			}
			// A value that was not read stays 0, and FromOADate(0) gives the OLE automation
			// epoch, not an empty string. An out-of-range value throws, and this method has no
			// catch, so the exception goes to getItemValue.
			DateTime dtTimeOfValue = DateTime.FromOADate(m_dbResult);
			p_strValue = dtTimeOfValue.ToString(); 
		}
		
		/// <summary>
        /// Function to convert RawData to UINT64 data
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="p_data">List_Data object from where the ItemValue has to be read</param>
        /// <param name="p_strValue">value extracted</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void getUInt64Value(ref MessageItem p_contItemObj,ref MessageItem.listdata p_data,ref string p_strValue)
        {
			// This reader has no catch, so any exception reaches getItemValue, which logs it and
			// returns an empty string.
			ulong m_ulgResult = 0;
			readRefValuefull(ref p_contItemObj,ref p_data);
			if(p_data.Data == null &&  p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count 
				&& p_data.BeginOffset >= 0 && (p_data.BeginOffset+8) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
			{
				m_ulgResult = BitConverter.ToUInt64((byte[])p_contItemObj.ByteArrPages[p_data.PageNo],(int)p_data.BeginOffset);
			}
			p_strValue = m_ulgResult.ToString();
		}
		
		/// <summary>
        /// Function to convert RawData to string data
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="p_data">List_Data object from where the ItemValue has to be read</param>
        /// <param name="p_strValue">value extracted</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void getStringValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
			p_strValue = "";
			byte[] m_bytContent = new byte[0];
			readRefValuefull(ref p_contItemObj,ref p_data);
			
			// The bytes come either from the page, copied for ItemSize, or from list-node Data. If
			// neither applies, the text is empty.
			if(p_data.Data == null &&  p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count 
				&& p_data.BeginOffset >= 0 && p_data.ItemSize > 0 
				&& (p_data.BeginOffset+p_data.ItemSize) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
			{
				m_bytContent = new byte[p_data.ItemSize];
				Array.Copy((byte[])p_contItemObj.ByteArrPages[p_data.PageNo],(int)p_data.BeginOffset,m_bytContent,0,p_data.ItemSize);
			}
			else if (p_data.Data != null)
			{
				m_bytContent = (byte[])p_data.Data;
			}
			// Converting Latin-1 bytes to UTF-8 and decoding them maps each byte to the character
			// with the same code. For example, 0xE9 becomes 'é'.
			m_bytContent = System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding("iso-8859-1"),System.Text.Encoding.UTF8,m_bytContent);
			p_strValue = System.Text.Encoding.UTF8.GetString(m_bytContent);
		}
		
		/// <summary>
        /// Function to convert RawData to unicode data
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="p_data">List_Data object from where ItemValue has to be read</param>
        /// <param name="p_strValue">value extracted</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void getUnicodeStringValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
			p_strValue = "";
			readRefValuefull(ref p_contItemObj,ref p_data);
			// The bytes are read as UTF-16 little-endian, two bytes per character, so an ItemSize
			// of 10 gives 5 characters.
			if(p_data.Data == null &&  p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count 
				&& p_data.BeginOffset >= 0 && p_data.ItemSize > 0 
				&& (p_data.BeginOffset+p_data.ItemSize) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
			{
				p_strValue = System.Text.Encoding.Unicode.GetString(
                    (byte[])p_contItemObj.ByteArrPages[p_data.PageNo],(int)p_data.BeginOffset,p_data.ItemSize);
			}
			else if(p_data.Data != null)
			{
                // For list-node data, ItemSize was set by readRefValuefull to the length of
                // RawData, so the whole node is decoded.
                p_strValue = System.Text.Encoding.Unicode.GetString((byte[])p_data.Data, 0, p_data.ItemSize);
			}
		}
		
		/// <summary>
        /// Function to convert RawData to system time data
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="p_data">List_Data object from where the ItemValue has to be read</param>
        /// <param name="p_strValue">value extracted</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void getSystemTimeValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
			long m_lngResult = 0;
			readRefValuefull(ref p_contItemObj,ref p_data);
			// The 8 bytes are a Windows file time, counted in 100-nanosecond ticks since 1601 UTC.
			if(p_data.Data == null &&  p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count 
				&& p_data.BeginOffset >= 0 && (p_data.BeginOffset+8) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
			{
				m_lngResult = BitConverter.ToInt64((byte[])p_contItemObj.ByteArrPages[p_data.PageNo],(int)p_data.BeginOffset);
			}
			// FromFileTime converts to local time. A value that was not read stays 0 and gives the
			// 1601 epoch in local time. A negative value throws, and since there is no catch here
			// the exception reaches getItemValue.
			DateTime dtTimeOfValue = DateTime.FromFileTime(m_lngResult);
			p_strValue = dtTimeOfValue.ToString();
		}
		
		/// <summary>
        /// Function to convert RawData to GUID data
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="p_data">List_Data object from where the ItemValue has to be read</param>
        /// <param name="p_strValue">value extracted</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void getGUIDValue(ref MessageItem p_contItemObj,ref MessageItem.listdata p_data,ref string p_strValue)
        {
			Guid guidValue;
			byte[] arrTempBytes = new byte[16];
			p_strValue = "";
			readRefValuefull(ref p_contItemObj,ref p_data);
			
			// Reads 16 bytes from the page only when no list-node data was loaded and the value
			// fits with at least one byte after it. Otherwise the text stays empty.
			if(p_data.Data == null &&  p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count 
				&& p_data.BeginOffset >= 0 && (p_data.BeginOffset+16) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
			{
				Array.Copy((byte[])p_contItemObj.ByteArrPages[p_data.PageNo],(int)p_data.BeginOffset,arrTempBytes,0,16);
				// The Guid byte-array constructor takes the first three fields little-endian and
				// the last eight bytes as stored. ToString then gives 32 hex digits in hyphenated
				// groups.
				guidValue = new Guid(arrTempBytes);
				p_strValue = guidValue.ToString();
			}
		}
		
	}
}
