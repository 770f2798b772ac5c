using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A saved scan (.ssf, FrmMain.saveScan/loadScan) is the reader written with BinaryFormatter.
    /// The scan's shared state lives in statics, which the formatter leaves out, so the reader
    /// carries them in m_arrScanState: the path of the scanned file and the tables and
    /// dictionaries serializeAll names. Loading puts them back and reopens the file, from which
    /// the items are read on demand.
    /// </summary>
    public abstract partial class PSTReaderManager
    {
        private object[] m_arrScanState = null;

        [OnSerializing]
        private void saveScanState(StreamingContext p_objContext)
        {
            m_arrScanState = new object[] { m_StrFileName, m_StrFileFormat, m_dTblEmail, m_dTblFolders, m_dTblHierarchy,
                m_uniqueIndexDictList, m_uniqueDescDictList, m_genericItemsDictList, m_IDToNameDictList };
        }

        [OnDeserialized]
        private void loadScanState(StreamingContext p_objContext)
        {
            m_StrFileName = (string)m_arrScanState[0];
            m_StrFileFormat = (string)m_arrScanState[1];
            m_dTblEmail = (DataTable)m_arrScanState[2];
            m_dTblFolders = (DataTable)m_arrScanState[3];
            m_dTblHierarchy = (DataTable)m_arrScanState[4];
            m_uniqueIndexDictList = (LeafNodeDictionary<long, BTreeIndexLeafNode>)m_arrScanState[5];
            m_uniqueDescDictList = (LeafNodeDictionary<long, BTreeDescLeafNode>)m_arrScanState[6];
            m_genericItemsDictList = (LeafNodeDictionary<long, GenericItem>)m_arrScanState[7];
            m_IDToNameDictList = (LeafNodeDictionary<int, NameToIDEntry>)m_arrScanState[8];
            m_arrScanState = null;

            m_fileStream = new FileStream(m_StrFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            m_BinaryReader = new BinaryReader(m_fileStream);
            m_fileSize = m_fileStream.Length;
        }
    }
}
