/*
 * Reuses UITRData unchanged under its own window name, UITRDataPc.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UITRDataPc : UITRData 
{
	//窗口名称
	public new const string NAME = "UITRDataPc"; 
}
