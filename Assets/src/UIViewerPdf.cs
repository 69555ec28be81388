/*
 * Displays a PDF held in memory. Awake sets the PDFViewer to a byte-buffer source and turns off
 * load-on-enable, so a document loads only when Show passes its bytes.
 */
using Paroxe.PdfRenderer;
using UnityEngine;
using UnityEngine.UI;

public class UIViewerPdf : UIBase
{
    public const string NAME = "UIViewerPdf";
    private PDFViewer _pdfView;
    private Button _btnBack;

    private void Awake()
    {
        _btnBack = transform.FindInChildren("BtnBack").GetComponent<Button>();
        _btnBack.onClick.AddListener(ClkBtnBack);

        _pdfView = transform.FindInChildren("PdfView").GetComponent<PDFViewer>();
        _pdfView.FileSource = PDFViewer.FileSourceType.Bytes;
        _pdfView.LoadOnEnable = false;
    }
    public override void Show(object obj = null)
    {
        base.Show(obj);
        // An argument that is not a byte[] reaches the viewer as null through the as-cast.
        _pdfView.LoadDocumentWithBuffer(obj as byte[]);
    }

    private void ClkBtnBack()
    {
        Hide();
    }
}
