// Stand-in for Paroxe PDF Renderer's PDFViewer: a UI component that holds the document it is given (bytes
// or a file path) and reports it as loaded; pages are not rendered.
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Paroxe.PdfRenderer
{
    /// <summary>
    /// Keeps the document as a byte buffer: LoadDocument reads the file at FilePath, or reuses the
    /// held buffer when the source is Bytes, and IsLoaded becomes true for any non-empty buffer; no
    /// page is rendered.
    /// </summary>
    public class PDFViewer : UIBehaviour
    {
        public enum FileSourceType { Web, StreamingAssets, Resources, FilePath, Bytes }

        [SerializeField]
        FileSourceType m_FileSource = FileSourceType.FilePath;
        [SerializeField]
        string m_FilePath = "";
        [SerializeField]
        bool m_LoadOnEnable = true;

        byte[] m_DataBuffer;
        bool m_IsLoaded;

        public FileSourceType FileSource
        {
            get { return m_FileSource; }
            set { m_FileSource = value; }
        }

        public string FilePath
        {
            get { return m_FilePath; }
            set { m_FilePath = value; }
        }

        public bool LoadOnEnable
        {
            get { return m_LoadOnEnable; }
            set { m_LoadOnEnable = value; }
        }

        public byte[] DataBuffer { get { return m_DataBuffer; } }

        public bool IsLoaded { get { return m_IsLoaded; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_LoadOnEnable && !m_IsLoaded)
            {
                LoadDocument();
            }
        }

        public void LoadDocument(int pageIndex = 0)
        {
            if (m_FileSource == FileSourceType.FilePath)
            {
                if (string.IsNullOrEmpty(m_FilePath))
                {
                    return;
                }
                if (!File.Exists(m_FilePath))
                {
                    Debug.LogError("PDFViewer: file not found: " + m_FilePath);
                    return;
                }
                LoadDocumentWithBuffer(File.ReadAllBytes(m_FilePath), pageIndex);
            }
            else if (m_FileSource == FileSourceType.Bytes && m_DataBuffer != null)
            {
                LoadDocumentWithBuffer(m_DataBuffer, pageIndex);
            }
        }

        public void LoadDocumentWithBuffer(byte[] buffer, int pageIndex = 0)
        {
            m_DataBuffer = buffer;
            m_IsLoaded = buffer != null && buffer.Length > 0;
            if (!m_IsLoaded)
            {
                Debug.LogError("PDFViewer: empty document");
            }
        }
    }
}
