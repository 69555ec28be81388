/*
 * Turns the object toward the main camera at start and every frame. With mKeepvertical it keeps
 * only the yaw plus mAdjustAngle so it stays upright, and LKForShots turns it once and then stops
 * the per-frame turning.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    public	float	mAdjustAngle	= 0;

	private bool	mIsLookAt		= true;

	// Use this for initialization
	void Start ()
	{
		if( Camera.main != null )
		{
			this.transform.LookAt( Camera.main.transform );
		}

		if( !mKeepvertical ) return;

		this.transform.eulerAngles = new Vector3(0f, this.transform.eulerAngles.y + mAdjustAngle, 0f) ;
	}
	
	// Update is called once per frame
	void Update ()
	{
		LookAtCam();
	}
	public bool  mKeepvertical = true;
	
	/// <summary>
	/// 立即看向相机一次
	/// </summary>
	public	void	LKForShots()
	{
		if( Camera.main == null )
		{
			return;
		}
		this.transform.LookAt( Camera.main.transform );
		// Clearing the flag makes LookAtCam return early from then on.
		mIsLookAt = false;


	}
	
	/// <summary>
	/// 持续看向相机
	/// </summary>
	public void LookAtCam()
	{
		if( !mIsLookAt || Camera.main == null ) return;
		
		this.transform.LookAt( Camera.main.transform ); //UI 自己看向摄像机方向
		
		if (!mKeepvertical) return;

		this.transform.eulerAngles = new Vector3(0f, this.transform.eulerAngles.y + mAdjustAngle, 0f);

	}
	
}
