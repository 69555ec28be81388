using UnityEngine;

public partial class RemoteControlManager
{
	/// <summary>
	/// The way back of AdjustTouchPosForPC: a point already placed in this screen's frame by
	/// mYViewInfo.RealX/RealY is taken back to its ratio of the frame and put at that ratio of the
	/// main view on the PC. Phones draw full screen and keep the point.
	/// </summary>
	private Vector3 AdjustDrawPosForPC(Vector3 pos)
	{
		if (UserLoad.Ins.RunPaltform == Platform.PHONE)
			return pos;
		var rect = Global.Ins.ConViewSize.mRect;
		Vector2 fourSize = (Screen.width * rect.rect.size / 1920);
		if (Global.Ins.RemoteViewType == ViewType.Horizontal)
			fourSize = (Screen.height * rect.rect.size / 1080);
		Vector3 posStart = rect.position - new Vector3(fourSize.x / 2, fourSize.y / 2);
		return new Vector3(posStart.x + mYViewInfo.RatioX((int)pos.x) * fourSize.x,
			posStart.y + mYViewInfo.RatioY((int)pos.y) * fourSize.y, pos.z);
	}
}
