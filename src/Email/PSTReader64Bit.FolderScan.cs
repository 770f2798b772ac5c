/*
 * Builds the folder tree of a PST file from the shared descriptor, index and generic-item
 * dictionaries held by PSTReaderManager, and scans the raw file for index entries that have no
 * matching item. readNormalFolderBlock reads each folder into the folder table, and
 * addDefaultFolderObject stands in a named placeholder row when that read fails.
 * readHiearachyFolderBlock and readContentFolderBlock collect each folder's child-folder and
 * content rows. setFolderPath then uses the descriptor parents and the hierarchy rows to give
 * every folder row an absolute path and a deleted flag, so it has to run after those tables are
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.CompilerServices;

namespace PrinoVex.Recovery.Email
{
	public partial class PSTReader64Bit : PSTReaderManager
	{
		/// <summary>
		/// Fills "Parent ID", "Absolute Path" and "Is Deleted" on every row of m_dTblFolders.
		/// Parents come from the descriptor dictionary, and paths are joined with backslashes. It
		/// returns false only when the table is null or an error escapes the per-row handling.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool setFolderPath()
		{
			if (m_dTblFolders == null)
			{
				return false;
			}

			long FolderID;
			long ParentID;
			bool EntryRemains = false;

			try
			{
				// The four columns are added as strings because the rest of the method reads and
				// writes every cell as a string.
				if (!m_dTblFolders.Columns.Contains("Parent ID"))
				{
					m_dTblFolders.Columns.Add("Parent ID", typeof(string));
				}
				if (!m_dTblFolders.Columns.Contains("Absolute Path"))
				{
					m_dTblFolders.Columns.Add("Absolute Path", typeof(string));
				}
				if (!m_dTblFolders.Columns.Contains("Is Deleted"))
				{
					m_dTblFolders.Columns.Add("Is Deleted", typeof(string));
				}
				if (!m_dTblFolders.Columns.Contains("3001"))
				{
					m_dTblFolders.Columns.Add("3001", typeof(string));
				}

				// Ascending Folder ID order lets most parents, which have lower IDs, get their
				// paths before their children are reached.
				DataRow[] rows = m_dTblFolders.Select("", "[Folder ID] asc");

				for (int i = 0; i < rows.Length; i++)
				{
					try
					{
						// Percent is escaped first so the escapes added for slashes are not
						// escaped again. For example "a/b%" becomes "a/b%25" and then "a%2Fb%25";
						// the reverse order would turn "%2F" into "%252F". A DBNull name fails the
						// cast and the catch below skips the whole row.
						string name1 = (string)rows[i]["3001"];
						name1 = name1.Replace("%", "%25");
						name1 = name1.Replace("/", "%2F");
						name1 = name1.Replace("\\", "%5C");
						rows[i]["3001"] = name1;

						ParentID = 0;
						FolderID = long.Parse((string)rows[i]["Folder ID"]);
						//get the parent
						if (m_uniqueDescDictList.TryGetValue(FolderID, out BTreeDescLeafNode DescBlk))
						{
							ParentID = DescBlk.ParentID;
							rows[i]["Parent ID"] = ParentID.ToString();
						}

						// Every folder starts out marked deleted. Only a matching hierarchy row
						// further down clears the mark.
						rows[i]["Is Deleted"] = "1";

						if (FolderID == 0x122)//folder ID of root folder
						{
							rows[i]["3001"] = "IPMRoot";
							rows[i]["Absolute Path"] = rows[i]["3001"];
							rows[i]["Is Deleted"] = "0";
							continue;
						}

						// When the parent ID is higher, the parent's row comes later in ascending
						// order and has no path yet, so a second pass is requested.
						if (FolderID < ParentID)
						{
							EntryRemains = true;
						}

						// Linear search for the parent row; this pass is quadratic in the number
						// of folders.
						for (int j = 0; j < rows.Length; j++)
						{
							long TmpFolderID;
							TmpFolderID = long.Parse((string)rows[j]["Folder ID"]);
							if (TmpFolderID == ParentID)
							{
								if (rows[j]["Absolute Path"] == System.DBNull.Value || string.IsNullOrEmpty((string)rows[j]["Absolute Path"]) == true)
								{
									EntryRemains = true;
								}
								// If the parent has no path yet, DBNull concatenates as empty and
								// the child gets a path beginning with a backslash. The second
								// pass replaces it. Example: the root path "IPMRoot" and a child
								// named "Inbox" give "IPMRoot\Inbox".
								rows[i]["Absolute Path"] = rows[j]["Absolute Path"] + "\\" + rows[i]["3001"];
								break;
							}
						}

						// Hierarchy rows hold the folder whose hierarchy table they came from in
						// "Folder ID" and a listed child in "67f2" (see readHiearachyFolderBlock).
						// A folder listed by its own parent is marked not deleted.
						if (PSTReaderManager.m_dTblHierarchy != null)
						{
							for (int k = 0; k < PSTReaderManager.m_dTblHierarchy.Rows.Count; k++)
							{
								long Folder67F2 = 0;
								long HiFolderID = 0;
								try
								{
									Folder67F2 = long.Parse((string)m_dTblHierarchy.Rows[k]["67f2"]);
									HiFolderID = long.Parse((string)m_dTblHierarchy.Rows[k]["Folder ID"]);

									string tmpName = (string)m_dTblHierarchy.Rows[k]["3001"];

									if ((FolderID == Folder67F2) && (HiFolderID == ParentID))
									{
										rows[i]["Is Deleted"] = "0";
										break;
									}
								}
								catch (Exception ex)
								{
								}
							}
						}
					}
					catch (Exception ex)
					{
					}
				}

				// The counter allows at most one extra pass, whatever EntryRemains is set to
				// inside it.
				int numCounter = 1;
				while (EntryRemains == true && numCounter-- > 0)
				{
					// The second pass runs in descending order, so higher-ID parents, which were
					// the cases flagged above, are handled before the lower-ID children that
					// depend on them.
					rows = m_dTblFolders.Select("", "[Folder ID] desc");
					EntryRemains = false;

					// The bound stops before the last row, the one with the lowest Folder ID in
					// this order.
					for (int i = 0; i < rows.Length - 1; i++)
					{
						if (!long.TryParse(rows[i]["Parent ID"] as string, out ParentID))
						{
							continue;
						}

						for (int j = 0; j < rows.Length; j++)
						{
							long TmpFolderID;
							TmpFolderID = long.Parse((string)rows[j]["Folder ID"]);
							if (TmpFolderID == ParentID)
							{
								string tempStr = rows[j]["Absolute Path"] + "\\" + rows[i]["3001"];
								// The path is left alone when it already equals parent path plus
								// name. It is rewritten when it is DBNull or differs.
								if (!(rows[i]["Absolute Path"] == System.DBNull.Value || tempStr != (string)rows[i]["Absolute Path"]))
								{
									break; //else update the folder path
								}
								else
								{
									rows[i]["Absolute Path"] = rows[j]["Absolute Path"] + "\\" + rows[i]["3001"];
									EntryRemains = true;
									break;
								}
							}
						}
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				PSTReaderManager.m_objLogFile.Fatal(ex.Message);
				PSTReaderManager.m_objLogFile.Fatal(ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Adds one row for folderID to p_dTblFolders, creating the table if the caller passed
		/// null. It returns true only when readFolderObject succeeded. When a placeholder row was
		/// added instead, or nothing was added, it returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool readNormalFolderBlock(long folderID, ref DataTable p_dTblFolders)
		{
			bool isReadSucc = false;

			try
			{
				if (p_dTblFolders == null)
				{
					p_dTblFolders = new DataTable();
				}

				if (PSTReaderManager.m_uniqueDescDictList.TryGetValue(folderID, out BTreeDescLeafNode descBl))
				{
					if (readFolderObject(ref descBl, ref p_dTblFolders) == true)
					{
						isReadSucc = true;
					}
					else
					{
						// If the folder's own descriptor cannot be read, its child descriptors are
						// tried from last to first. The first one that reads successfully ends the
						// loop.
						int total = (descBl.ChildNodes != null) ? descBl.ChildNodes.Count : 0;
						while ((isReadSucc == false) && (total > 0))
						{
							// A fresh node is filled field by field from the child, so
							// readFolderObject receives a separate BTreeDescLeafNode and not the
							// child object itself.
							BTreeDescLeafNode parDescBl = new BTreeDescLeafNode();
							parDescBl.Id = ((BTreeDescLeafNode)descBl.ChildNodes[total - 1]).Id;
							parDescBl.DescID = ((BTreeDescLeafNode)descBl.ChildNodes[total - 1]).DescID;
							parDescBl.ListID = ((BTreeDescLeafNode)descBl.ChildNodes[total - 1]).ListID;
							parDescBl.ParentID = ((BTreeDescLeafNode)descBl.ChildNodes[total - 1]).ParentID;
							parDescBl.FileOffset = ((BTreeDescLeafNode)descBl.ChildNodes[total - 1]).FileOffset;
							parDescBl.Unknown2 = ((BTreeDescLeafNode)descBl.ChildNodes[total - 1]).Unknown2;
							total--;

							if (readFolderObject(ref parDescBl, ref p_dTblFolders) == true)
							{
								isReadSucc = true;
							}
						}
					}
				}

				// The placeholder is also added when folderID has no descriptor at all.
				if (isReadSucc == false)
				{
					addDefaultFolderObject(folderID, ref p_dTblFolders);
				}
			}
			catch (Exception ex)
			{
				PSTReaderManager.m_objLogFile.Fatal(ex.Message);
				PSTReaderManager.m_objLogFile.Fatal(ex.StackTrace);
			}
			return isReadSucc;
		}

		/// <summary>
		/// Appends a placeholder folder row and, for IDs with no descriptor, registers a made-up
		/// descriptor in m_uniqueDescDictList. That descriptor lets later parent lookups, such as
		/// the one in setFolderPath, place the folder in the tree.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void addDefaultFolderObject(long folderID, ref DataTable p_dTblFolders)
		{
			// The row is created before the columns are ensured, so the cells are set only after
			// the checks below.
			DataRow drNew = p_dTblFolders.NewRow();

			try
			{
				if (!p_dTblFolders.Columns.Contains("Folder ID"))
				{
					p_dTblFolders.Columns.Add("Folder ID", typeof(string));
				}
				if (p_dTblFolders.Columns.Contains("Folder ID")) drNew["Folder ID"] = folderID.ToString();

				if (!p_dTblFolders.Columns.Contains("3001"))
				{
					p_dTblFolders.Columns.Add("3001", typeof(string));
				}

				if (PSTReaderManager.m_uniqueDescDictList.TryGetValue(folderID, out BTreeDescLeafNode descBlk))
				{
					// 290 equals 0x122, the root folder ID. A descriptor whose parent falls
					// outside this range gets no row at all.
					if (descBlk.ParentID < 290 || descBlk.ParentID > 0x200024)
					{
						return;
					}

					if (p_dTblFolders.Columns.Contains("3001"))
					{
						// The counter is read and then incremented, so successive recovered
						// folders get consecutive numbers.
						drNew["3001"] = "Recovered folder " + PSTReaderManager.m_RecoveredFolderCount++;
					}
				}
				else
				{
					if (p_dTblFolders.Columns.Contains("3001"))
					{
						// Each orphan takes the next counter value here. The well-known IDs below
						// decrement the counter again, so they do not use up a number.
						drNew["3001"] = "Orphan folder " + PSTReaderManager.m_OrphanFolderCount++;
					}

					// By default an orphan is attached under 0x8022. The cases below change this
					// for the well-known IDs and when 0x2142 exists with parent 0x20A2.
					int parID = 0x8022;

					if (folderID == 0x122)
					{
						parID = 0x122;
						PSTReaderManager.m_OrphanFolderCount--;
						if (p_dTblFolders.Columns.Contains("3001")) drNew["3001"] = "IPMRoot";
					}
					else if (folderID == 0x20A2)
					{
						parID = 0x122;
						PSTReaderManager.m_OrphanFolderCount--;
						if (p_dTblFolders.Columns.Contains("3001")) drNew["3001"] = "Root - Mailbox";
					}
					else if (folderID == 0x2142)
					{
						parID = 0x20A2;
						PSTReaderManager.m_OrphanFolderCount--;
						if (p_dTblFolders.Columns.Contains("3001")) drNew["3001"] = "IPM_SUBTREE";
					}
					else if (folderID == 0x8022)
					{
						// When 0x2142 or 0x20A2 is known, 0x8022 goes under 0x2142 and keeps its
						// orphan name and number. Otherwise it becomes "Top of Personal Folders"
						// directly under the root.
						if (m_uniqueDescDictList.TryGetValue(0x2142, out descBlk) == true || m_uniqueDescDictList.TryGetValue(0x20A2, out descBlk) == true)
						{
							parID = 0x2142;
						}
						else
						{
							parID = 0x122;
							PSTReaderManager.m_OrphanFolderCount--;
							if (p_dTblFolders.Columns.Contains("3001")) drNew["3001"] = "Top of Personal Folders";
						}
					}
					else if (m_uniqueDescDictList.TryGetValue(0x2142, out descBlk) && (descBlk.ParentID == 0x20A2))
					{
						parID = 0x2142;
					}
					else if (m_uniqueDescDictList.TryGetValue(0x8022, out descBlk) && (descBlk.ParentID == 0x122))
					{
						parID = 0x8022;
					}

					// Only offset-free fields are set; the zero FileOffset, DescID and ListID mark
					// the entry as synthesized. Add cannot hit a duplicate key here because the
					// lookup above failed.
					BTreeDescLeafNode descBlkRoot = new BTreeDescLeafNode();
					descBlkRoot.FileOffset = 0;
					descBlkRoot.Id = folderID;
					descBlkRoot.DescID = 0;
					descBlkRoot.ListID = 0;
					descBlkRoot.Unknown2 = 0;
					descBlkRoot.ParentID = parID;
					PSTReaderManager.m_uniqueDescDictList.Add(folderID, descBlkRoot);
				}

				p_dTblFolders.Rows.Add(drNew);
			}
			catch (Exception ex)
			{
				PSTReaderManager.m_objLogFile.Fatal(ex.Message);
				PSTReaderManager.m_objLogFile.Fatal(ex.StackTrace);
			}
		}


		/// <summary>
		/// Reads the table context of descriptor conFID and appends one row to p_dTblEmail per
		/// entry, tagged with the owning folder fID and the entry's "67f2" value. It returns false
		/// if conFID has no descriptor or the read fails. If the temp table has no "67f2" column,
		/// the indexer throws, rows added so far stay, and the result is false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool readContentFolderBlock(long fID, long conFID, ref DataTable p_dTblEmail)
		{
			DataTable dTblTemp = new DataTable();

			try
			{
				if (p_dTblEmail == null)
				{
					p_dTblEmail = new DataTable();
				}

				if (m_uniqueDescDictList.TryGetValue(conFID, out BTreeDescLeafNode descBl))
				{
					if (!readFolderTableContext(descBl, ref dTblTemp))
					{
						return false;
					}

					if (!p_dTblEmail.Columns.Contains("Folder ID"))
					{
						p_dTblEmail.Columns.Add("Folder ID");
					}
					if (!p_dTblEmail.Columns.Contains("67f2"))
					{
						p_dTblEmail.Columns.Add("67f2");
					}

					for (int i = 0; i < dTblTemp.Rows.Count; i++)
					{
						DataRow drnew = p_dTblEmail.NewRow();
						drnew["Folder ID"] = fID.ToString();

						if (p_dTblEmail.Columns.Contains("67f2"))
						{
							drnew["67f2"] = dTblTemp.Rows[i]["67f2"];
						}

						p_dTblEmail.Rows.Add(drnew);
					}



					return true;
				}
			}
			catch (Exception ex)
			{
				PSTReaderManager.m_objLogFile.Fatal(ex.Message);
				PSTReaderManager.m_objLogFile.Fatal(ex.StackTrace);
			}
			return false;
		}

		/// <summary>
		/// Reads the hierarchy table context of descriptor hierFID and appends one row per child
		/// entry, recording the owning folder fID, hierFID, and the child's "67f2" and "3001"
		/// values when present. setFolderPath matches "67f2" against a child and "Folder ID"
		/// against its parent to decide whether a folder is deleted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool readHiearachyFolderBlock(long fID, long hierFID, ref DataTable p_dTblHierarchy)
		{
			DataTable dTblTemp = new DataTable();

			try
			{
				if (null == p_dTblHierarchy)
				{
					p_dTblHierarchy = new DataTable();
				}

				if (PSTReaderManager.m_uniqueDescDictList.TryGetValue(hierFID, out BTreeDescLeafNode descBl))
				{
					if (!readFolderTableContext(descBl, ref dTblTemp))
					{
						return false;
					}

					if (!p_dTblHierarchy.Columns.Contains("Folder ID"))
					{
						p_dTblHierarchy.Columns.Add("Folder ID");
					}
					if (!p_dTblHierarchy.Columns.Contains("3001"))
					{
						p_dTblHierarchy.Columns.Add("3001");
					}
					if (!p_dTblHierarchy.Columns.Contains("Hierarchy Folder ID"))
					{
						p_dTblHierarchy.Columns.Add("Hierarchy Folder ID");
					}
					if (!p_dTblHierarchy.Columns.Contains("67f2"))
					{
						p_dTblHierarchy.Columns.Add("67f2");
					}

					for (int i = 0; i < dTblTemp.Rows.Count; i++)
					{
						DataRow drnew = p_dTblHierarchy.NewRow();
						drnew["Folder ID"] = fID.ToString();
						drnew["Hierarchy Folder ID"] = hierFID.ToString();
						if (dTblTemp.Columns.Contains("67f2"))
						{
							drnew["67f2"] = dTblTemp.Rows[i]["67f2"];
						}
						if (dTblTemp.Columns.Contains("3001"))
						{
							drnew["3001"] = dTblTemp.Rows[i]["3001"];
						}
						p_dTblHierarchy.Rows.Add(drnew);
					}

					return true;
				}
			}
			catch (Exception ex)
			{
				PSTReaderManager.m_objLogFile.Fatal(ex.Message);
				PSTReaderManager.m_objLogFile.Fatal(ex.StackTrace);
			}

			return false;
		}


		/// <summary>
		/// Checks every index entry against the generic item with the same key. A differing offset
		/// is corrected when the item has no children, and is recorded in
		/// m_genericConflictItemsDictList when it matches neither the item nor any child. Entries
		/// with no generic item are collected together with their minimum and maximum IDs. Those
		/// results are written out only as CSV dumps.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool checkOffsetErrorsNSearchObjects()
		{
			long Key;
			bool FindVal;
			bool SubFind;

			ulong min;
			ulong max;

			try
			{
				FindVal = false;
				SubFind = false;

				min = 0;
				max = 0;

				System.Collections.ArrayList conflictItems = new ArrayList();
				System.Collections.ArrayList lstnotfoundIndexIDs = new ArrayList();

				int n = 0;
				// The loop walks a copy of the dictionary because the body removes and re-adds
				// keys, which would invalidate an enumerator over the live dictionary.
				foreach (KeyValuePair<long, BTreeIndexLeafNode> item in new List<KeyValuePair<long, BTreeIndexLeafNode>>(m_uniqueIndexDictList))
				{
					Key = item.Key;
					BTreeIndexLeafNode indexBlk = item.Value;
					n++;
					if (m_genericItemsDictList.ContainsKey(Key))
					{
						FindVal = false;
						SubFind = false;
						GenericItem genericItem = PSTReaderManager.m_genericItemsDictList[Key];

						if (indexBlk.Offset == genericItem.FileOffset)
						{
							FindVal = true;
						}
						else
						{
							if (genericItem.ChildNodes != null)
							{
								foreach (GenericItem currSubItem in genericItem.ChildNodes)
								{
									if (indexBlk.Offset == currSubItem.FileOffset)
									{
										SubFind = true;
										break;
									}
								}

								if (SubFind == false)
								{
									PSTReaderManager.m_genericConflictItemsDictList.Add(Key, genericItem);
								}
							}
						}

						if ((FindVal == false) && (genericItem.ChildNodes == null))
						{
							// The corrected entry is written back by removing and re-adding its
							// key, so the dictionary holds the updated offset.
							indexBlk.Offset = genericItem.FileOffset;
							PSTReaderManager.m_uniqueIndexDictList.Remove(Key);
							PSTReaderManager.m_uniqueIndexDictList.Add(Key, indexBlk);
						}
					}
					else
					{
						conflictItems.Add(indexBlk);
						lstnotfoundIndexIDs.Add(indexBlk.Id);

						// The first missing ID seeds both bounds. Later IDs widen them: for
						// example 40, 12 and 90 give min 12 and max 90.
						if (lstnotfoundIndexIDs.Count == 1)
						{
							min = max = (ulong)indexBlk.Id;
						}
						//get the min and max of the Ids
						if ((ulong)indexBlk.Id < min)
						{
							min = (ulong)indexBlk.Id;
						}
						else
						{
							if ((ulong)indexBlk.Id > max)
							{
								max = (ulong)indexBlk.Id;
							}
						}
					}//else notfound in generic items
				}//foreach uniqueindexDictList

				// The CSV dumps are written only when the debug directory exists on drive C. Write
				// errors in each dump are ignored, so one failed file does not stop the others.
				if (System.IO.Directory.Exists("c:\\Prinovex-Debug-Point-AddressBook"))
				{
					try
					{
						System.IO.FileInfo strm2 = new System.IO.FileInfo("c:\\Prinovex-Debug-Point-AddressBook\\Not found Indexs.csv");
						System.IO.StreamWriter sw2 = strm2.CreateText();
						sw2.WriteLine("ID,file offset,ItemType,Size,No of Childs");
						foreach (BTreeIndexLeafNode currBlk in conflictItems)
						{
							sw2.WriteLine("{0},{1},{2},{3}", currBlk.Id, currBlk.Offset, currBlk.Size, ((currBlk.ChildNodes != null) ? currBlk.ChildNodes.Count : 0));
							if (currBlk.ChildNodes != null)
							{
								foreach (var item in currBlk.ChildNodes)
								{
									BTreeIndexLeafNode currSubBlk = (BTreeIndexLeafNode)item;
									sw2.WriteLine("{0},{1},{2},{3}", currBlk.Id, currBlk.Offset, currBlk.Size, ((currBlk.ChildNodes != null) ? currBlk.ChildNodes.Count : 0));
								}
							}
						}
						sw2.Close();
						sw2 = null;
						strm2 = null;
					}
					catch (Exception ex)
					{

					}

					try
					{
						System.IO.FileInfo strm2 = new System.IO.FileInfo("c:\\Prinovex-Debug-Point-AddressBook\\Not found Indexs ID.csv");
						System.IO.StreamWriter sw2 = strm2.CreateText();
						sw2.WriteLine("ID");
						// ArrayList.Sort works here because every element added is the long Id of
						// an index entry.
						lstnotfoundIndexIDs.Sort();
						foreach (long currBlk in lstnotfoundIndexIDs)
						{
							sw2.WriteLine("{0}", currBlk);
						}
						sw2.Close();
						sw2 = null;
						strm2 = null;
					}
					catch (Exception ex)
					{

					}

					try
					{
						System.IO.FileInfo strm2 = new System.IO.FileInfo("c:\\Prinovex-Debug-Point-AddressBook\\generic Conflict Items.csv");
						System.IO.StreamWriter sw2 = strm2.CreateText();
						sw2.WriteLine("ID,file offset,ItemType,Size,No of Childs");
						foreach (KeyValuePair<long, GenericItem> item in m_genericConflictItemsDictList)
						{
							sw2.WriteLine("{0}", item.Key);
							sw2.WriteLine("{0},{1},{2},{3},{4}", item.Value.Id, item.Value.FileOffset, item.Value.itemType, item.Value.size, ((item.Value.ChildNodes != null) ? item.Value.ChildNodes.Count : 0));
							if (item.Value.ChildNodes != null)
							{
								foreach (GenericItem currSubBlk in item.Value.ChildNodes)
								{
									sw2.WriteLine("{0},{1},{2},{3},{4}", currSubBlk.Id, currSubBlk.FileOffset, currSubBlk.itemType, currSubBlk.size, 0);
								}
							}
						}

						sw2.Close();
						sw2 = null;
						strm2 = null;
					}
					catch (Exception ex)
					{

					}

				}

				return true;
			}
			catch (Exception ex)
			{
				PSTReaderManager.m_objLogFile.Fatal("checkOffsetErrorsNSearchObjects : Exception : " + ex.Message);

				return false;
			}

		}

		/// <summary>
		/// Scans the whole PST file for occurrences of the IDs in p_AlistObj. A hit needs the
		/// 8-byte value to equal an ID and the 16-bit value 8 bytes before it to equal that index
		/// entry's Size. The first hit per ID is kept as its offset and later hits go to
		/// childOffsets. The results are only dumped to CSV and cleared, and the method always
		/// returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool findObjectsWithID(System.Collections.ArrayList p_AlistObj, ulong p_MinID, ulong p_MaxID)
		{
			Dictionary<long, lostObj> lstObjsfound = new Dictionary<long, lostObj>();
			ushort blkTyp = 0;
			ulong Tmp;
			byte[] bTmpArr=null;

			System.IO.Stream memStrm = null;
			System.IO.BinaryReader memReader = null;
			// m_arrDescMarkLst is replaced with a new empty list each time this method runs.
			PSTReaderManager.m_arrDescMarkLst = new ArrayList();

			try
			{
				PSTReaderManager.m_fileStream.Position = 0;

				int i;


				// The file is read in 100000-byte chunks until a read returns no bytes.
				while ((PSTReaderManager.m_fileStream.Position <= PSTReaderManager.m_fileSize) 
						&& ((bTmpArr = PSTReaderManager.m_BinaryReader.ReadBytes(100000)).Length > 0))
				{
					try
					{
						memStrm = new MemoryStream(bTmpArr);
						memReader = new BinaryReader(memStrm);

						i = 0;

										
						// Every byte position is tested as the start of an 8-byte value. The "- 7"
						// bound keeps ReadUInt64 inside the chunk.
						for (; i < (bTmpArr.Length - 7); i++)
						{
							memStrm.Position = i;
							Tmp = memReader.ReadUInt64();
							// Requiring i greater than 8 keeps the 16-bit read at i - 8 inside the
							// chunk. Matches in the first nine bytes of a chunk are not
							// considered.
							if ((Tmp <= p_MaxID) && (( i - 8) > 0))
							{
								memStrm.Position = i - 8;
								blkTyp = memReader.ReadUInt16();
								if( (blkTyp >= 0 ) && (blkTyp <= 0x2000))
								{
									for (int j = p_AlistObj.Count-1 ; j >= 0; j--)
									{
										if ((long)Tmp == (long)p_AlistObj[j] && (( i - 8) > 0))
										{
											BTreeIndexLeafNode tmpIndexBlk = new BTreeIndexLeafNode();
											// If the ID has no index entry, TryGetValue sets
											// tmpIndexBlk to its default and the size test
											// compares against that.
											PSTReaderManager.m_uniqueIndexDictList.TryGetValue((long)p_AlistObj[j], out tmpIndexBlk);

											//check for the block length
											if (blkTyp == tmpIndexBlk.Size)
											{
												lostObj currObj = new lostObj();
												if (lstObjsfound.TryGetValue((long)p_AlistObj[j], out currObj))
												{
													if (currObj.childOffsets == null)
													{
														currObj.childOffsets = new ArrayList();
													}
													// After a chunk read the stream sits at its end, so
													// position minus chunk length plus i is the absolute
													// file offset. For example, a chunk read from 0 with
													// a hit at i = 500 gives 100000 - 100000 + 500 =
													// 500.
													currObj.childOffsets.Add(PSTReaderManager.m_fileStream.Position - bTmpArr.Length + i);
													lstObjsfound[(long)p_AlistObj[j]] = currObj;
													break;
												}
												else
												{
													currObj.offset = PSTReaderManager.m_fileStream.Position - bTmpArr.Length + i;
												}

												lstObjsfound.Add((long)p_AlistObj[j], currObj);
												break;
											}//if size matches IndexTableSize
										}//if ID values match, subtract for the id field
									}//for number of objects in the list
								}//if valid block type
							}
						}//for reading a line


						// Stepping back 15 bytes makes chunks overlap, so a value that starts near
						// the end of one chunk is read whole at the start of the next. This
						// happens only while more than 15 bytes remain in the file.
						if (PSTReaderManager.m_fileSize - PSTReaderManager.m_fileStream.Position > 15)
						{
							PSTReaderManager.m_fileStream.Position -= 15;
						}

					}
					catch (System.Exception ex)
					{
						PSTReaderManager.m_objLogFile.Fatal("findObjectsWithID: Exception at file offset : " + PSTReaderManager.m_fileStream.Position.ToString() 
															+ "file size : " + PSTReaderManager.m_fileSize.ToString() + "; Exception 1: " + ex.Message);

						// After a failed chunk the scan continues only if the position is already
						// past the recorded file size. Otherwise it stops and keeps the hits found
						// so far.
						if (PSTReaderManager.m_fileSize < PSTReaderManager.m_fileStream.Position)
						{
							continue;
						}
						else
						{
							break;
						}
					}
				}//while not reached end of stream

				PSTReaderManager.m_objLogFile.Info("findObjectsWithID: File scanned successfully");
			}
			catch (System.Exception ex)
			{
				PSTReaderManager.m_objLogFile.Fatal("findObjectsWithID: Exception scanning file; Exception 2: " + ex.Message);
			}

			///////////////////// dump the same onto disk /////////////////////////////////////
			if (System.IO.Directory.Exists("c:\\Prinovex-Debug-Point-AddressBook"))
			{
				try
				{
					System.IO.FileInfo strm2 = new System.IO.FileInfo("c:\\Prinovex-Debug-Point-AddressBook\\findObjectsWithID.csv");
					System.IO.StreamWriter sw2 = strm2.CreateText();
					sw2.WriteLine("offset");

					foreach (var item in lstObjsfound)
					{
						sw2.WriteLine("{0}", item.Value.offset);

						if (item.Value.childOffsets != null)
						{
							foreach (long currBlk in item.Value.childOffsets)
							{
								sw2.Write("{0}", currBlk);
							}
						}
					}

					sw2.Close();
					sw2 = null;
					strm2 = null;
				}
				catch (Exception ex)
				{

				}
			}

			lstObjsfound.Clear();
			return true;
		}

		/// <summary>
		/// Writes obj as XML to fileName, creating or overwriting the file.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void SerializeToXml<T>(T obj, string fileName)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			FileStream stream = new FileStream(fileName, FileMode.Create);
			serializer.Serialize(stream, obj);
			stream.Close();
		}

		/// <summary>
		/// Reads and returns an object of type T from the XML file at xmlFileName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static T DeserializeFromXml<T>(string xmlFileName)
		{
			T newObj;
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			TextReader reader = new StreamReader(xmlFileName);
			newObj = (T)serializer.Deserialize(reader);
			reader.Close();
			return newObj;
		}


		/// <summary>
		/// Writes tempAdvSet to a fixed path and then reads AdvSettings back from a different fixed
		/// path, discarding the result. Any error is ignored and the method always returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool serializeAdvanceSetting(AdvSettings tempAdvSet)
		{

			try
			{
				SerializeToXml<AdvSettings>(tempAdvSet, "d:\\list.xml");
				AdvSettings lstEmlConst = DeserializeFromXml<AdvSettings>(@"d:\list22.xml");


			}
			catch (Exception ex)
			{

			}

			return true;
		}



		/// <summary>
		/// Writes the shared tables and dictionaries into one binary file in a fixed order, so a
		/// reader must deserialize them in that same order. Errors are ignored, the stream is
		/// closed in finally, and the method always returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool serializeAll()
		{

			FileStream fs = null;
			try
			{
				fs = new FileStream(@"D:\abc.sor", FileMode.Create);
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(fs, PSTReaderManager.m_dTblEmail);
				bf.Serialize(fs, PSTReaderManager.m_dTblFolders);
				bf.Serialize(fs, PSTReaderManager.m_dTblHierarchy);
				bf.Serialize(fs, PSTReaderManager.m_uniqueIndexDictList);
				bf.Serialize(fs, PSTReaderManager.m_uniqueDescDictList);
				bf.Serialize(fs, PSTReaderManager.m_genericItemsDictList);
				bf.Serialize(fs, PSTReaderManager.m_IDToNameDictList);


			}
			catch (Exception ex)
			{

			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool thoroughScan()
		{
			return true;
		}

		/// <summary>
		/// Makes sure the root 0x122 and 0x8022 are in m_allFolderIDList. 0x20A2 and 0x2142 are
		/// added as a pair only when at least one of them is already there. These are the IDs that
		/// addDefaultFolderObject names and links when they have no descriptor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void addMissingRootFolder()
		{
			if (!m_allFolderIDList.Contains((long)0x122))
			{
				if (m_allFolderIDList != null)
				{
					m_allFolderIDList.Add((long)0x122);
				}
			}
			if (!m_allFolderIDList.Contains((long)0x8022))
			{
				if (m_allFolderIDList != null)
				{
					m_allFolderIDList.Add((long)0x8022);
				}
			}
			if (m_allFolderIDList.Contains((long)0x20A2) || m_allFolderIDList.Contains((long)0x2142))
			{
				if (!m_allFolderIDList.Contains((long)0x20A2))
				{
					if (m_allFolderIDList != null)
					{
						m_allFolderIDList.Add((long)0x20A2);
					}
				}
				if (!m_allFolderIDList.Contains((long)0x2142))
				{
					if (m_allFolderIDList != null)
					{
						m_allFolderIDList.Add((long)0x2142);
					}
				}
			}
		}

	}

}
