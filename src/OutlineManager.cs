/*
 * Runs a staged visual outline test over nine levels, each with its own sprite set. For each level
 * it places the sprites on random points, reports the first four points to an external device
 * through BLManager, and shows the sprites only once the device acknowledges the command. A
 * dropdown picks a viewing angle that the device receives first, and the image wall is moved
 * afterwards. OK and Cancel answers from the Y and N keys or from MessageHandler messages feed
 * GetResult, which either moves to the next level or sends a cancel and shows the reached level.
 * Finishing stores the result in CheckInfo and returns to the Splash scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OutlineManager : MonoBehaviour
{
	public GameObject cameraObj;
	public Transform[] points;
	public GameObject finishPanle;
	public Text finishTex;
	public GameObject[] walls;
	public Sprite[] guan1;
	public Sprite[] guan2;
	public Sprite[] guan3;
	public Sprite[] guan4;
	public Sprite[] guan5;
	public Sprite[] guan6;
	public Sprite[] guan7;
	public Sprite[] guan8;
	public Sprite[] guan9;
	private int curGuan;
	public BLManager bLManager;
	public Dropdown dropdown;
	private float Imagesize;
	public GameObject wallObj;

	//多级测试
	public GameObject wallObj2;//摄像机所在的墙
	/// <summary>
	/// Camera-wall shift per level. Level 2 moves it by -0.292 from its first recorded x.
	/// </summary>
	private float offset = -0.146f;
	private float fristposx;
	private int finishguan;
	/// <summary>
	/// Set by BackMain. If the device callback has not changed scenes after backTime seconds,
	/// Update loads Splash itself.
	/// </summary>
	private bool isBack;
	private float backTime = 3f;

	/// <summary>
	/// Maps point index to sprite index for the current level.
	/// </summary>
	Dictionary<int, int> imageDict = new Dictionary<int, int>();

	Dictionary<int, Sprite[]> spriteDict = new Dictionary<int, Sprite[]>();

	/// <summary>
	/// 表示下一级别
	/// </summary>
	int nextGuan = 1;

	/// <summary>
	/// Angle choices offered in the dropdown, in the same order as its options.
	/// </summary>
	List<int> temoNames = new List<int>();

	private void Start()
	{
		Imagesize = Tools.GetPixelByDistanceAndAngle(50f, 8f);

		spriteDict.Add(0, guan1);
		spriteDict.Add(1, guan2);
		spriteDict.Add(2, guan3);
		spriteDict.Add(3, guan4);
		spriteDict.Add(4, guan5);
		spriteDict.Add(5, guan6);
		spriteDict.Add(6, guan7);
		spriteDict.Add(7, guan8);
		spriteDict.Add(8, guan9);

		if (GameObject.Find("BL") != null)
		{
			bLManager = GameObject.Find("BL").GetComponent<BLManager>();
		}
		else
		{
			bLManager = new BLManager();
		}
		MessageHandler.Instance.OnMsg += OutLineActive;

		temoNames.Add(8);
		temoNames.Add(5);
		temoNames.Add(3);


		UpdateDropDownItem(temoNames);
		dropdown.onValueChanged.AddListener(SetAngle);

		dropdown.value = 1;
		SetAngle(1);

		// The first level is shown half a second after Start rather than immediately.
		Invoke("InitF", 0.5f);
	}

	public void InitF()
	{
		ShowGuanImage(0);
	}

	private void UpdateDropDownItem(List<int> showNames)
	{
		dropdown.options.Clear();
		for (int i = 0; i < showNames.Count; i++)
		{
			Dropdown.OptionData data = new Dropdown.OptionData();
			data.text = showNames[i].ToString();
			dropdown.options.Add(data);
		}
		dropdown.captionText.text = showNames[0].ToString();
	}

	/// <summary>
	/// 改变图片大小
	/// </summary>
	public void SetAngle(int item)
	{
		Debug.Log("item:" + item);
		// The dropdown index selects from temoNames, so index 1 means angle 5.
		int _angle = temoNames[item];

		BluethParamsChangeImage param = new BluethParamsChangeImage(_angle);
		bLManager.SendCommand(param.GenerateBits(), () =>
		{
			SetAngle2(_angle);
		});
	}

	public void SetAngle3(int angle)
	{
	}

	public void SetAngle2(int angle)
	{
		// Runs in the device callback, so the wall only moves after the angle command is
		// acknowledged.
		float distance = Tools.GetDistanceByAngleAndPixel(angle, Imagesize);
		Debug.Log("angle" + angle + "Imagesize" + Imagesize + "dis" + distance);
		wallObj.transform.localPosition = new Vector3(wallObj.transform.localPosition.x, wallObj.transform.localPosition.y
			, distance);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Y))
		{
			GetResult(true);
		}
		if (Input.GetKeyDown(KeyCode.N))
		{
			GetResult(false);
		}

		if (isBack)
		{
			backTime -= Time.deltaTime;
			if (backTime <= 0)
			{
				SceneManager.LoadScene("Splash");
			}
		}
	}

	void OnDestroy()
	{
		MessageHandler.Instance.OnMsg -= OutLineActive;
	}

	public void MoveCamers(float distance)
	{
		// A zero x is treated as not yet recorded, and every later offset is applied to that first
		// position rather than accumulated.
		if (fristposx == 0)
		{
			fristposx = wallObj2.transform.localPosition.x;
		}

		//初始化
		wallObj2.transform.localPosition = new Vector3(fristposx + distance, wallObj2.transform.localPosition.y
			, wallObj2.transform.localPosition.z);
	}

	public void ShowGuanImage(int guan)
	{
		imageDict.Clear();

		RemoveObj();

		MoveCamers(offset * guan);

		//设置摄像机位置
		walls[guan].SetActive(false);

		for (int i = 0; i < spriteDict[guan].Length; i++)
		{
			bool isFound = true;
			// Retries random points until one is free, so each sprite gets a distinct point. A
			// level needs no more sprites than there are points, or this loop never ends.
			while (isFound)
			{
				int poi = UnityEngine.Random.Range(0, points.Length);
				if (!imageDict.ContainsKey(poi))
				{
					imageDict.Add(poi, i);
					isFound = false;
				}
			}
		}

		List<int> idexList = new List<int>();
		foreach (var item in imageDict.Keys)
		{
			idexList.Add(item);
		}
		int[] tempinfo = new int[4];

		// Only points 0 to 3 are reported, with 125 marking an empty slot. Sprites on points 1, 5
		// and 2 give [125,0,2,125], and the sprite on point 5 is never shown.
		for (int j = 0; j < 4; j++)
		{
			//目标方向存在
			if (idexList.Contains(j))
			{
				tempinfo[j] = imageDict[j];
			}
			else
			{
				tempinfo[j] = 125;
			}

		}

		BluethParamsSetOutLine param = new BluethParamsSetOutLine(guan, 1, tempinfo[0], tempinfo[1], tempinfo[2], tempinfo[3]);

		bLManager.SendCommand(param.GenerateBits(), () =>
		{
			AddAll(guan, 1, tempinfo[0], tempinfo[1], tempinfo[2], tempinfo[3]);
		});

	}

	public void RemoveObj()
	{
		for (int i = 0; i < points.Length; i++)
		{
			if (points[i].GetComponent<Image>() != null)
			{
				points[i].gameObject.SetActive(false);
			}
		}
	}

	public void AddAll(int level, int targetId, int item1SpriteId, int item2SpriteId, int item3SpriteId, int item4SpriteId)
	{
		for (int i = 0; i < 4; i++)
		{
			switch (i)
			{
				case 0:
					// 125 is the empty-slot marker from ShowGuanImage, so that point stays hidden
					// after RemoveObj.
					if (!item1SpriteId.Equals(125))
					{
						AddTempObj(spriteDict[level][item1SpriteId], points[0]);
					}
					break;
				case 1:
					if (!item2SpriteId.Equals(125))
					{
						AddTempObj(spriteDict[level][item2SpriteId], points[1]);
					}
					break;
				case 2:
					if (!item3SpriteId.Equals(125))
					{
						AddTempObj(spriteDict[level][item3SpriteId], points[2]);
					}
					break;
				case 3:
					if (!item4SpriteId.Equals(125))
					{
						AddTempObj(spriteDict[level][item4SpriteId], points[3]);
					}
					break;
				default:
					break;
			}
		}
	}

	public void AddTempObj(Sprite childObj, Transform parentObj)
	{
		// Reuses an existing Image or adds one, then sizes it to the sprite's native pixels.
		if (parentObj.gameObject.GetComponent<Image>() == null)
		{
			Image image = parentObj.gameObject.AddComponent<Image>();
			image.sprite = childObj;
			image.SetNativeSize();
		}
		else
		{
			Image image = parentObj.gameObject.GetComponent<Image>();
			image.sprite = childObj;
			image.SetNativeSize();
		}
		parentObj.gameObject.SetActive(true);
	}

	public void OutLineActive(BluethParams p)
	{
		switch (p.Type)
		{
			case Command.OK:
				GetResult(true);
				break;

			case Command.Cancel:
				GetResult(false);
				break;
			default:
				break;
		}
	}

	public void GetResult(bool isOk)
	{
		//还没有检查完，下一级
		if (nextGuan < spriteDict.Count && isOk)
		{
			// Restores the wall hidden by ShowGuanImage for the level being left.
			walls[curGuan].SetActive(true);
			curGuan = nextGuan;
			ShowGuanImage(nextGuan);

			nextGuan++;
		}
		//完成测试
		else if (nextGuan == spriteDict.Count && isOk)
		{
			var cancelParams = new BluethParamsCancel();

			bLManager.SendCommand(cancelParams.GenerateBits(), () =>
			{
				walls[curGuan].SetActive(true);
				finishTex.text = "视觉轮廓检测：第 " + nextGuan + " 级";
				finishguan = nextGuan;
				finishPanle.SetActive(true);
			});
		}
		else
		{
			var cancelParams = new BluethParamsCancel();

			bLManager.SendCommand(cancelParams.GenerateBits(), () =>
			{
				finishTex.text = "视觉轮廓检测：第 " + curGuan + " 级";
				finishguan = curGuan;
				finishPanle.SetActive(true);

			});
		}
	}

	public void UpInfo()
	{
		// Records the reached level and the selected angle label before leaving.
		OutLine outLine = new OutLine();
		outLine.valueA = finishguan;
		outLine.jiaobiao = temoNames[dropdown.value].ToString();
		CheckInfo.Instance.outline = outLine;

		BackMain();
	}

	public void BackMain()
	{
		isBack = true;
		BluethParamsOpenScene opscene = new BluethParamsOpenScene(0);
		byte[] opsceneB = opscene.GenerateBits();
		bLManager.SendCommand(opsceneB, () =>
		{
			SceneManager.LoadScene("Splash");
		});
	}
}
