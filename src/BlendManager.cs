/*
 * Runs a two-stage test on two canvases placed at a chosen distance, sending each step as a
 * command through BLManager and applying the visual change in the command's callback. While
 * isOffsetA is true, Left and Right step offsetA. UpInfo then stores that result in blend.valueA
 * and switches to the offsetB stage, and a second UpInfo stores valueB and the distance in
 * CheckInfo.Instance.blend and returns to the Splash scene. Distances come from inputField through
 * RefBtn, and ChangeDistance resets the active counter and recenters both canvases.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class BlendManager : MonoBehaviour
{
    List<float> temoNames = new List<float>();
    public BLManager bLManager;
    public Canvas leftCanves;
    public Canvas rightCanves;
    public Button button_left;
    public Button button_right;

    public InputField inputField;
    public GameObject warring;

    float curDistance;

    private int offsetA = 0;
    private int offsetB = 0;
    /// <summary>
    /// Each _value field holds the counter as it was before the latest Left or Right, so after two
    /// Left steps from 0 the counter is -2 and the shown value is -1.
    /// </summary>
    private int offsetA_value = 0;
    private int offsetB_value = 0;

    public GameObject infoPanle;
    public Text infoTex;

    public Text showInfoTex;
    float imageSize;

    public Text distanceTex;

    public Text testType;
    /// <summary>
    /// Horizontal shift applied to each canvas per step; ChangeDistance sets it to half of
    /// Tools.GetImageSizeByDistanceAndAngle for the distance with an angle argument of 1.
    /// </summary>
    private float offset = 1f;

	//判断是否是分开检查
	public bool isOffsetA =true;
 

    void Start()
    {
        if (GameObject.Find("BL")!=null){
            bLManager = GameObject.Find("BL").GetComponent<BLManager>();
        }
        else
        {
            // 测试
            bLManager = new BLManager();
        }

        // Computed once for 50 and 8, so the canvas size set in ChangeDistance does not change
        // with the distance.
        imageSize = Tools.GetImageSizeByDistanceAndAngle(50f, 8f);
        temoNames.Add(5);
        temoNames.Add(8);
        temoNames.Add(3);
        UpdateDropDownItem(temoNames);
        inputField.text = "33";
        curDistance =float.Parse(inputField.text);
        SliderOnClick(curDistance);
    }

    public void RefBtn() {
        // Text that is not a number shows the warning and keeps the distance.
        float distance;
        if (!float.TryParse(inputField.text, out distance))
        {
            warring.SetActive(true);
            return;
        }
        curDistance = distance;
        SliderOnClick(curDistance);
    }

    private bool isBack;
    float backTime = 3f;

  
    public void SliderOnClick(float value)
    {
        // The command carries the value truncated to int while ChangeDistance gets the float, so
        // 33.7 sends 33 but places the canvases at 33.7.
        BluethParamsChangeImage bluethParamsChangeImage = new BluethParamsChangeImage((int)value);
        byte[] data = bluethParamsChangeImage.GenerateBits();
        bLManager.SendCommand(data, () =>
        {
            ChangeDistance(value);
        });
    }

    /// <summary>
    /// 检查数字
    /// </summary>
    public void CheckNumber() {
        // Values outside 0–500, or text that is not a number, only show a warning; they are not
        // rejected or clamped.
        float value;
        if (!float.TryParse(inputField.text, out value) || value<0|| value>500) {
            warring.SetActive(true);
        }

    }

    public void ChangeDistance(float distance)
    {
        distanceTex.text = "距离：" + distance + " cm";

        offset = Tools.GetImageSizeByDistanceAndAngle(distance, 1f) / 2f;

        // Only the active stage's counter is reset; its _value field keeps the old number until
        // the next step.
        if (isOffsetA)
        {
            offsetA = 0;
        }
        else
        {
            offsetB = 0;
        }
        ShowInfoTex();
        // Writing x and y as 0 recenters both canvases, undoing every earlier Left or Right shift.
        leftCanves.transform.localPosition = new Vector3(0, 0, distance);
        rightCanves.transform.localPosition = new Vector3(0, 0, distance);
        leftCanves.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(imageSize, imageSize);
        rightCanves.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(imageSize, imageSize);
    }


    public void ShowInfoTex()
    {
        showInfoTex.text = string.Empty;
        // Positive values get an explicit plus sign and the others print as they are: 2 gives +2,
        // 0 gives 0, -1 gives -1.
        showInfoTex.text += "分开：" + (offsetA_value > 0 ? "+" + offsetA_value.ToString() : offsetA_value.ToString()) + "°\n";
        showInfoTex.text += "辐辏：" + (offsetB_value > 0 ? "+" + offsetB_value.ToString() : offsetB_value.ToString()) + "°\n";
    }

    public void IsOffsetB()
    {
		// RefBtn runs while isOffsetA is still true, unlike UpInfo, which clears the flag before
		// calling RefBtn.
		RefBtn ();
		isOffsetA =false;
    }
    private void UpdateDropDownItem(List<float> showNames)
    {
    }


    public void Left()
    {
        // The counter changes at once, before the command is answered. The canvas move happens
        // only in the callback, shifting the left canvas by -offset and the right by +offset.
        // Right makes the mirror move with the cancel command.
        if (isOffsetA)
        {
            offsetA_value = offsetA;
            offsetA--;
        }
        else
        {
            offsetB_value = offsetB;
            offsetB--;
        }
        ShowInfoTex();
        BluethParamsOK OkParams = new BluethParamsOK();
        byte[] data = OkParams.GenerateBits();

        bLManager.SendCommand(data, () =>
        {
            leftCanves.transform.localPosition = new Vector3(leftCanves.transform.localPosition.x - offset, leftCanves.transform.localPosition.y, leftCanves.transform.localPosition.z);
            rightCanves.transform.localPosition = new Vector3(rightCanves.transform.localPosition.x + offset, rightCanves.transform.localPosition.y, rightCanves.transform.localPosition.z);
        });

    }

    Blend blend = new Blend();



    public void Right()
    {
        if (isOffsetA)
        {
            offsetA_value = offsetA;
            offsetA++;
        } else
        {
            offsetB_value = offsetB;
            offsetB++;
        }

        ShowInfoTex();
        BluethParamsCancel cancelParams = new BluethParamsCancel();
        byte[] data = cancelParams.GenerateBits();

        bLManager.SendCommand(data, () =>
        {
            rightCanves.transform.localPosition = new Vector3(rightCanves.transform.localPosition.x - offset, rightCanves.transform.localPosition.y, rightCanves.transform.localPosition.z);
            leftCanves.transform.localPosition = new Vector3(leftCanves.transform.localPosition.x + offset, leftCanves.transform.localPosition.y, leftCanves.transform.localPosition.z);
        });

    }

    public void Back()
    {

        // Setting isBack before sending lets Update load Splash after backTime seconds even if the
        // command callback never runs.
        isBack = true;
        BluethParamsOpenScene openSceneParams = new BluethParamsOpenScene(0);
        byte[] data = openSceneParams.GenerateBits();

        bLManager.SendCommand(data, () =>
        {
            SceneManager.LoadScene("Splash");
        });
    }

    public void ShowInfo()
    {
		if (isOffsetA) {
			infoTex.text = string.Empty;
			infoTex.text += "分开：" + (offsetA_value > 0 ? "+" + offsetA_value.ToString () : offsetA_value.ToString ()) + "°\n";
			infoPanle.SetActive (true);
		} else {
			
			infoTex.text = string.Empty;
			infoTex.text += "分开：" + (offsetA_value > 0 ? "+" + offsetA_value.ToString () : offsetA_value.ToString ()) + "°\n";
			infoTex.text += "辐辏：" + (offsetB_value > 0 ? "+" + offsetB_value.ToString () : offsetB_value.ToString ()) + "°\n";

			infoPanle.SetActive (true);

		}
    }

    void Update()
    {
        if (isBack)
        {
            backTime -= Time.deltaTime;
            if (backTime <= 0)
            {
                SceneManager.LoadScene("Splash");
            }
        }
    }

    public void UpInfo() {
		// The first call, in the offsetA stage, records valueA, switches stage, resends the
		// distance and relabels testType. The call after that records valueB and the distance and
		// leaves the scene through Back.
		if (isOffsetA) {
			blend.valueA = offsetA_value > 0 ? "+" + offsetA_value.ToString () : offsetA_value.ToString ();
			isOffsetA = false;
			RefBtn ();
			testType.text = "辐辏检查";
		
		} else {
			

			blend.valueB = offsetB_value > 0 ? "+" + offsetB_value.ToString () : offsetB_value.ToString ();
			blend.distance = curDistance.ToString ();
			CheckInfo.Instance.blend = blend;

			Back ();

		}

	
    }
}
