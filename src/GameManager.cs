/*
 * Runs one puzzle stage. It loads the stage's map data, builds the board, the draggable pieces and
 * a tray of field pieces from pooled block controllers, and then handles every drag from the tray
 * to the board. A piece id is a shared index: entry i of the piece pool, entry i of the field pool
 * and entry i of m_pieceOrignalParent all belong to the i-th PieceInfo key. A drag is expected to
 * run through OnFieldBlockDown, OnPieceMoveStart, MoveChecker each frame from Update, and then
 * OnPieceMoveEnd, which may start the clear check, the clear animation and the bonus popups. A
 * timer coroutine runs alongside and pauses while Update finds an ad playing or a popup open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using Assets.SimpleAndroidNotifications;
using System;

public class GameManager : MonoBehaviour, MonoBehaviour_Event, SceneController.ISceneHandler
{
	[SerializeField]
	Camera m_MainCamera;
    [SerializeField]
    BackgroundObj m_Background;

    [SerializeField]
    MapCreator m_mapCreator;
    [SerializeField]
    Transform m_MapControllerParent;
	[SerializeField]
	Transform m_PieceListParent;
	[SerializeField]
	Transform m_PieceFieldParent;
	[SerializeField]
	Transform m_MovingPieceControllParent;
	[SerializeField]
	Transform m_MovedPieceControllParent;
	[SerializeField]
	Transform m_HintControllParent;

	/// <summary>
	/// Original parent of each piece, indexed by piece id. OnPieceMoveEnd and UnloadAll reparent a
	/// returned piece to its entry here.
	/// </summary>
	[SerializeField]
	List<Transform> m_pieceOrignalParent = new List<Transform>();

	// local Prefab reference
	[SerializeField]
	GameObject m_PieceBlockPrefab;
	[SerializeField]
	GameObject m_MapBlockPrefab;
	[SerializeField]
	GameObject m_FieldBlockPrefab;
	[SerializeField]
	GameObject m_HintBlockPrefab;
	[SerializeField]
	GameObject m_BlockControllerPrefab;

	[SerializeField]
	UILabel m_MapNameObject;
	[SerializeField]
	UILabel m_MapIdObject;

	[SerializeField]
	GameObject m_HintButton;
	[SerializeField]
	UILabel m_HintLabel;

	[SerializeField]
	GameObject m_StarObject;
	[SerializeField]
	UILabel m_StarLabel;

	[SerializeField]
	GameObject m_TimerObject;
	[SerializeField]
	Transform m_TimerTickParent;
	[SerializeField]
	GameObject m_TimerTickObj;

	[SerializeField]
	GameObject m_GaugeObj;

	[SerializeField]
	Transform m_PopupParent;
	[SerializeField]
	GameObject m_SettingPopupPrefab;
	[SerializeField]
	GameObject m_BonusPopupPrefab;

	public MeshRenderer GameClearAni;
	public GameObject LoadingObjectTemp;
	public GameObject GameClearPopupTempObject;


    public GameObject m_PopupShop;

    [SerializeField]
    GameObject m_ItemFlyDest;
	
    #region PRIVATE_VARIBLES

	// touched blocks local value

    static readonly Vector2 m_correctionValue = new Vector2(0, 100);
    
    /// <summary>
    /// Pointer position from the previous frame. MoveChecker moves the dragged piece by the
    /// difference and then stores the current position here.
    /// </summary>
    Vector2 m_lastMousePosition = Vector2.zero;
	/// <summary>
	/// Id of the piece being dragged, or -1 when no drag is in progress. Update runs MoveChecker
	/// only while this is not -1.
	/// </summary>
	int m_movePieceId = -1;

	// map size local value
  	float m_mapScale = 1;

	// pool is manage for block control
	BlockController m_mapController = null;
	GameObjectPool m_hintControllerPool = null;
	GameObjectPool m_pieceControllerPool = null;
	GameObjectPool m_fieldPieceControllerPool = null;

	// near mapblock nearMapBlock
	bool m_isCanMoveNearMapBlock = false;
	/// <summary>
	/// Board cell the dragged piece would snap to, set by MoveChecker from the first raycast hit.
	/// OnPieceMoveEnd reads it only when m_isCanMoveNearMapBlock is true.
	/// </summary>
	BlockObject_Map m_lastNearMapBlock = null;
	/// <summary>
	/// True while CreateMap runs. The log handler registered in Start reacts to exceptions only
	/// during this window.
	/// </summary>
	bool m_isMapLoading = false;
	/// <summary>
	/// Set when the clear sequence starts, so the sequence plays once per stage. It also blocks the
	/// back key and hints, and InitializeGameManager resets it.
	/// </summary>
	bool m_alreadyShownGameEndCheck = false;

	/// <summary>
	/// Pause flag read by SetTimer. Update recomputes it every frame from m_ad_playing and
	/// PopupOpenState, so a value set elsewhere lasts only until the next frame.
	/// </summary>
	bool m_isStopped;
    bool m_popupOpend=  false;
    bool m_ad_playing = false;

	/// <summary>
	/// One entry per piece not yet hinted: the PieceInfo key, which is also the value marking that
	/// piece's cells in MapInfo, and its colour. ShowHint removes the entry it uses.
	/// </summary>
	List<KeyValuePair<int, BlockColor.BlockColorEnum>> m_hintList = new List<KeyValuePair<int, BlockColor.BlockColorEnum>>();

    /// <summary>
    /// Index of the timer tick currently lit, copied from SetTimer.
    /// </summary>
    int saveGagueIdx = 0;
    #endregion



    /// <summary>
    /// Cleared when the stage is complete, so tray presses and UnloadAll do nothing during the
    /// clear sequence.
    /// </summary>
    private bool m_canTouchBlock = true;
    /// <summary>
    /// Remaining seconds of the running timer. It is static so NowTime can read it without an
    /// instance.
    /// </summary>
    static float m_nowTime = 0;
    public static float NowTime
    {
        get
        {
            return m_nowTime;
        }
    }


    /// <summary>
    /// Handle of the running SetTimer coroutine, kept so a new timer or the clear sequence can stop
    /// it.
    /// </summary>
    Coroutine m_TimerCoroutine = null;

    /// <summary>
    /// A popup counts as open when the parent has two or more children, or when its first child
    /// is active. The parent must have at least one child, or GetChild(0) throws.
    /// </summary>
    bool PopupOpenState()
    {
        if(m_PopupParent.childCount >= 2 || m_PopupParent.GetChild(0).gameObject.activeSelf)
        {
            return true;
        }
        return false;
    }

    #region INITIALIZE
    void Start()
	{
        // Only exceptions logged while a map is loading are handled. Any eye-catch popup is
        // destroyed, and an error popup is shown whose OK button quits the application.
        Application.logMessageReceived += delegate (string condition, string trace, LogType type)
        {
            //condition : 로그메세지.  trace: 추적 내용.  type : 로그 구분.
            if (m_isMapLoading && type == LogType.Exception)
            {
                ScriptPopupEyeCatch popupEC = GameObject.FindObjectOfType<ScriptPopupEyeCatch>();                
                if (popupEC != null)
                    Destroy(popupEC.gameObject);

                STM.I.PopupOk(this, m_PopupParent, STM.I.Trans("오류"), STM.I.Trans("게임 초기화면으로 이동합니다.")
                    , new EventDelegate(Application.Quit));
            }

        };
    }

    
    /// <summary>
    /// Hides the clear popup and clear animation left from a previous play, then loads the current
    /// stage with the eye-catch shown.
    /// </summary>
    public void SceneInit()
    {
        GameClearPopupTempObject.SetActive(false);
        GameClearAni.enabled = false;
        
        StartCoroutine(CreateMap(true));
        m_isStopped = false;
    }

    /// <summary>
    /// Back-key handler, also used when the app resumes. Its checks run in priority order: another
    /// popup is open, the clear popup is showing (back then acts as its list button), the clear
    /// sequence is running, or a scene is loading or this is not the in-game scene. Only when none
    /// applies is the go-to-main confirmation opened.
    /// </summary>
    protected void OnBackKeyClicked()
    {
        // return if popup opend
        if (m_PopupParent.transform.childCount > 1)
            return;

        if (GameClearPopupTempObject.activeInHierarchy)
        {
            GameClearPopupTempObject.GetComponent<GameClearPopup>().OnGoToListButton();
            return;
        }

        if (m_alreadyShownGameEndCheck)
            return;


        // if app loading or not in-game scene
        if (SceneController.IsLoading || SceneController.GetInstance().CurrentScene != SceneController.SceneList.InGame)
            return;

        m_isStopped = true;
        if (!m_ad_playing)
        {
            // The popup is given the method name "CallBack" and the key that CallBack matches in
            // its switch.
            GameObject popup = STM.I.PopupGotoMain(this, m_PopupParent.transform, STM.I.Trans("메인화면"), STM.I.Trans("게임 초기화면으로 이동합니다."), "CallBack", "ok_메인화면");
            popup.transform.parent = m_PopupParent.transform;
            // Depth 20 draws the confirmation above lower-depth panels under the popup parent.
            popup.GetComponent<UIPanel>().depth = 20;

            StartCoroutine(CheckPopup(popup, () =>
            {
                m_isStopped = false;
            }));
           
        }
        m_isStopped = false;
    }

    /// <summary>
    /// Polls once per frame until the target is destroyed. Unity's overloaded null check makes a
    /// destroyed object compare equal to null, so the loop ends at that point and the callback
    /// runs.
    /// </summary>
    IEnumerator CheckPopup(GameObject target, System.Action callback)
    {
        while(target!=null)
            yield return null;

        callback();
    }

    protected void OnAppPause()
	{
		OnBackKeyClicked();
	}

    /// <summary>
    /// Popup callbacks pass a key, optionally followed by '|' and extra data. Only the part before
    /// the first '|' selects the action, and unknown keys are ignored.
    /// </summary>
    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);
        switch (_type.Split('|')[0])
        {
            case "ok_메인화면":

                StartCoroutine(ShowAdBeforGoToMain());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// When SceneController reports that an ad is due, it plays first and is awaited. The scene
    /// then switches to the main menu behind an eye-catch.
    /// </summary>
    IEnumerator ShowAdBeforGoToMain()
    {
        if (SceneController.GetInstance().CheckAdShow())
        {
            yield return SceneController.GetInstance().ShowAd(true);
        }
        SceneController.GetInstance().SwitchSceneWithEyeCatch(m_PopupParent.transform, SceneController.SceneList.MainMenu);




    }

    /// <summary>
    /// Each frame this advances an active drag, refreshes the gem and hint counters from Net_ST,
    /// and recomputes the timer pause flag.
    /// </summary>
    void Update()
	{
		if (m_movePieceId != -1)
			MoveChecker ();

        m_StarLabel.text = Net_ST.I.INVEN_GEM.ToString();
        m_HintLabel.text = Net_ST.I.INVEN_HINT.ToString();

        if (m_ad_playing)
            m_isStopped = true;
        else
            m_isStopped = PopupOpenState();
    }

    /// <summary>
    /// Screen-pixel movement is converted to design units by scaling with GlobalDefine's screen
    /// size over the device's. For example, if GlobalDefine.ScreenWidth were 720 on a
    /// 1080-pixel-wide screen, a 30-pixel drag would move the piece 20 units. The board highlight
    /// is then redrawn from the piece's raycast.
    /// </summary>
    void MoveChecker()
	{
		Vector2 moveValue = (Vector2)Input.mousePosition - m_lastMousePosition;
		BlockController movePiece = m_pieceControllerPool.GetDirectComponent<BlockController>(m_movePieceId);
		movePiece.MovePosition (moveValue.x * GlobalDefine.ScreenWidth / Screen.width, moveValue.y * GlobalDefine.ScreenHeight / Screen.height);

		bool isRayHited = false;
		List<MapBlockAlphaController> raycastResult = movePiece.CheckRaycast (out isRayHited);

		// With hits, old tints are cleared, the first hit becomes the snap target and every hit
		// cell is tinted with the piece colour. With no results, the target is dropped. A miss
		// that still returns results leaves the previous target and tints unchanged.
		if (isRayHited && raycastResult.Count > 0) {
			m_lastNearMapBlock = raycastResult [0].GetComponent<BlockObject_Map> ();

			m_mapController.ResetMapAlpha ();
			for (int i = 0; i < raycastResult.Count; i++)
				raycastResult [i].SetAlphaColor (movePiece.GetColor ());

			m_isCanMoveNearMapBlock = true;
		} else if (raycastResult.Count <= 0) {
			m_lastNearMapBlock = null;
			m_isCanMoveNearMapBlock = false;
			m_mapController.ResetMapAlpha ();
		}
		m_lastMousePosition = (Vector2)(Input.mousePosition);
	}

	/// <summary>
	/// Loads the stage named by GameInfo, then builds the board and UI. m_isMapLoading brackets the
	/// work so Start's log handler can catch load failures. When the eye-catch is shown, it is
	/// paused while the map is created and released afterwards.
	/// </summary>
	public IEnumerator CreateMap(bool showEyeCatch)
	{
		m_isMapLoading = true;

        ScriptPopupEyeCatch popeyeCatch = null;

        if (showEyeCatch)
        {
            popeyeCatch = STM.I.PopupEyecatch(m_PopupParent, false, null).GetComponent<ScriptPopupEyeCatch>();
            popeyeCatch.SetPause(true);
        }
        
        Dictionary<string, string> _data = new Dictionary<string, string>();
        // Progress message for the server: chapter id, chapter class and stage number.
        _data.Add("cs_msg", "mp:" + GameInfo.CurrentBaseData.ParentChapter.Id + "/" + GameInfo.CurrentBaseData.ParentChapter.ChapterClass + "/" + GameInfo.CurrentStageNum);
		StartCoroutine(Net_ST.I.OFF_Save(_data));

        ChapterList.Chapter targetChapter = GameInfo.CurrentBaseData.ParentChapter;
        int targetStageNum = GameInfo.CurrentStageNum;
        // In chapter 1, stages 2 and 17 load each other's data, and the callback below rewrites
        // the title back. For example, requesting stage 2 loads stage 17, and "- 17" in its name
        // becomes "- 2".
        if (targetChapter.Id == 1)
        {
            if (targetStageNum == 2)
                targetStageNum = 17;
            else if (targetStageNum == 17)
                targetStageNum = 2;
        }

        yield return StartCoroutine(m_mapCreator.CreateSingleMap(targetChapter, targetStageNum, (stage) =>
		{
            // True only when the swap above happened.
            if (GameInfo.CurrentStageNum != targetStageNum)
            {
                stage.StageName = stage.StageName.Replace("- " + targetStageNum, "- " + GameInfo.CurrentStageNum);
            }

            GameInfo.CurrentMapData = stage;
        }));
        if (showEyeCatch)
            popeyeCatch.SetPause(false);

        InitializeGameManager();
		InitializeUI ();
		
		// Listeners are cleared before adding, so repeated CreateMap calls leave a single handler
		// on each event.
		GlobalInputManager.BackKeyEvent.RemoveAllListeners ();
		GlobalInputManager.BackKeyEvent.AddListener (OnBackKeyClicked);
		GlobalInputManager.AppResumeEvent.RemoveAllListeners ();
		GlobalInputManager.AppResumeEvent.AddListener (OnAppPause);

        

        // SceneMain.m_GamePlayed is only counted upward while it is negative. Once it reaches
        // zero, this has no effect.
        if (SceneMain.m_GamePlayed < 0)
        {
            SceneMain.m_GamePlayed++;
        }

        m_isMapLoading = false;
	}

	/// <summary>
	/// Rebuilds the board, the drag pieces, the tray, the hint pool and the scales from
	/// GameInfo.CurrentMapData. Each pool is created on first use and otherwise has all its objects
	/// disabled, so replaying a stage reuses the same objects.
	/// </summary>
	public void InitializeGameManager()
	{
		GlobalInputManager.AppPauseCheck = true;
		// Initialize Map
		if (m_mapController == null)
		{
			// The board controller is created once and reused for later stages.
			m_mapController = Instantiate (m_BlockControllerPrefab, m_MapControllerParent, false).GetComponent<BlockController>();
		}
		
		m_mapController.ResetMapAlpha ();
		m_mapController.InitializeController (0, GlobalDefine.MapTag, m_MapBlockPrefab).SetGameManager(this).SetColor(BlockColor.BlockColorEnum.None).SetMoveEnable(false);
		// MapInfo keys are (x, y) cell positions. Cells are created in key order, and ShowHint
		// relies on this when it reads board children by the same index.
		List<KeyValuePair<int, int>> mapKeyList = GameInfo.CurrentMapData.MapInfo.Keys.ToList ();
		for (int i = 0; i < mapKeyList.Count; i++) {
            // Bomb cells get ColorEnumMax instead of None, which sets them apart from ordinary
            // empty cells.
            if (GameInfo.CurrentMapData.MapInfo[mapKeyList[i]] == (int)BlockController_Map.BlockType.Bomb)
            {
                m_mapController.CreateBlockAtPosition(mapKeyList[i].Key, mapKeyList[i].Value, BlockColor.BlockColorEnum.ColorEnumMax);
            }
            else
            {
                m_mapController.CreateBlockAtPosition(mapKeyList[i].Key, mapKeyList[i].Value, BlockColor.BlockColorEnum.None);
            }
		}

		// Initialize Piece
		if (m_pieceControllerPool == null) 
		{
			m_pieceControllerPool = new GameObjectPool ();
			m_pieceControllerPool.Initialize (m_BlockControllerPrefab, m_PieceListParent);
		} 
		else 
		{
			m_pieceControllerPool.DisableAllObjects ();		
		}

		// Pool index i is bound to the i-th PieceInfo key. The tray loop below uses the same key
		// order, so ids match across the pools.
		List<int> pieceKeyList = GameInfo.CurrentMapData.PieceInfo.Keys.ToList ();
		for (int i = 0; i < pieceKeyList.Count; i++) 
		{
			BlockController pieceController = (m_pieceControllerPool.GetDirectComponent<BlockController>(i));
			pieceController.InitializeController (i, GlobalDefine.BlockTag, m_PieceBlockPrefab).SetGameManager(this).SetColor(GameInfo.CurrentMapData.BlockColors[pieceKeyList[i]]);
			pieceController.transform.SetParent (m_PieceListParent);

			List<KeyValuePair<int, int>> blockPositionList = GameInfo.CurrentMapData.PieceInfo [pieceKeyList [i]];
			for (int j = 0; j < blockPositionList.Count; j++) {
				pieceController.CreateBlockAtPosition (blockPositionList [j].Key, blockPositionList [j].Value, BlockColor.BlockColorEnum.None);
			}
		}
		m_mapController.MakeCentering ();

		for (int i = 0; i < GameInfo.CurrentMapData.PieceCount; i++) 
		{
            
            m_pieceOrignalParent.Add(m_pieceControllerPool.GetDirectComponent<BlockController>(i).transform.parent);
            
			m_pieceControllerPool.GetDirectComponent<BlockController> (i).MakeCentering ();
			m_pieceControllerPool.GetDirectComponent<BlockController> (i).SetMoveEnable (true).SetBlockEnable(true);
		}
		// Pieces are built, centred and enabled, then hidden. A piece becomes visible only when
		// its tray counterpart is pressed.
		m_pieceControllerPool.DisableAllObjects ();

		// Initialize Bottom Blocks
		if (m_fieldPieceControllerPool == null) 
		{
			m_fieldPieceControllerPool = new GameObjectPool();
			m_fieldPieceControllerPool.Initialize (m_BlockControllerPrefab, m_PieceFieldParent);
		} 
		else 
		{
			m_fieldPieceControllerPool.DisableAllObjects ();		
		}

		// Maps a PieceInfo key to its tray pool index, because PieceMapInfo cells store keys.
		Dictionary<int, int> p_index_to_field_index = new Dictionary<int, int> ();
		pieceKeyList = GameInfo.CurrentMapData.PieceInfo.Keys.ToList ();
		for (int i = 0; i < pieceKeyList.Count; i++) 
		{
			BlockController fieldPieceController = m_fieldPieceControllerPool.GetDirectComponent<BlockController>(i);
			fieldPieceController.InitializeController (i, GlobalDefine.FieldBlockTag, m_FieldBlockPrefab).SetGameManager(this).SetColor(GameInfo.CurrentMapData.BlockColors[pieceKeyList[i]]);
			fieldPieceController.gameObject.SetActive (true);
			p_index_to_field_index.Add (pieceKeyList [i], i);
		}

		// Tray cells are centred on the grid. With a width of 7, half is 3 and columns 0..6 become
		// -3..3; with a width of 6, columns become -3..2.
		int width_half = GameInfo.CurrentMapData.PieceMapWidth / 2;
		int height_half = GameInfo.CurrentMapData.PieceMapHeight / 2;

		List<int> fieldWidthIndex = new List<int> ();
		List<int> fieldHeightIndex = new List<int> ();

		for (int i = 0; i < GameInfo.CurrentMapData.PieceMapHeight; i++) 
		{
			for (int j = 0; j < GameInfo.CurrentMapData.PieceMapWidth; j++) 
			{
				int idx = GameInfo.CurrentMapData.PieceMapInfo [j, i];
				// -1 and 0 mark empty tray cells; any other value is a piece key.
				if (idx != -1 && idx != 0) 
				{
					m_fieldPieceControllerPool.GetDirectComponent<BlockController> (p_index_to_field_index [idx]).CreateBlockAtPosition (j - width_half, i - height_half);

					fieldWidthIndex.Add (j - width_half);
					fieldHeightIndex.Add (i - height_half);
				}
			}
		}
		for (int i = 0; i < GameInfo.CurrentMapData.PieceCount; i++) 
		{
			m_fieldPieceControllerPool.GetDirectComponent<BlockController> (i).SetMoveEnable (true).SetBlockEnable(true);
		}

		// The tray's extent is the number of distinct columns and rows that hold a block.
		int maxWidth = GetSizeOfBlocks (fieldWidthIndex);
		int maxHeight = GetSizeOfBlocks (fieldHeightIndex);

        Debug.Log("[Bottom Field Blocks] Width : " + maxWidth + " / Height : " + maxHeight);
        float newScale = 1f;
        float thisMaxScale = 1f;

        // The tray shrinks beyond 10 columns. 12 columns give 1 - 0.06 * 2 = 0.88, and 16 columns
        // use the gentler step, 1 - 0.035 * 6 = 0.79.
        if (maxWidth > 10)
        {
            int count = maxWidth - 10;
            if (count < 5)
            {
                thisMaxScale = 1f - 0.06f * count;
                newScale = thisMaxScale;

            }
            else
            {
                thisMaxScale = 1f - 0.035f * count;
                newScale = thisMaxScale;

            }
        }

        // Beyond 5 rows, each extra row takes 0.15 off, and the smaller of the two scales is used.
        // For example, 12 columns and 7 rows give min(0.88, 0.70) = 0.70.
        if (maxHeight > 5)
        {
            int count = maxHeight - 5;
            thisMaxScale = 1f - (count * 0.15f);
            newScale = (newScale < thisMaxScale) ? newScale : thisMaxScale;
        }




        Debug.Log("[Bottom Field Blocks] Set Scale Blocks " + thisMaxScale * 100 + "%");
        m_PieceFieldParent.localScale = new Vector3(newScale, newScale);
        
        // Initialize Hint Blocks
        if (m_hintControllerPool == null)
		{
			m_hintControllerPool = new GameObjectPool ();
			m_hintControllerPool.Initialize (m_BlockControllerPrefab, m_HintControllParent);
		}
		// Hides hint blocks left from the previous play.
		m_hintControllerPool.DisableAllObjects ();

		// Initialize HintList
		m_hintList.Clear ();
		pieceKeyList = GameInfo.CurrentMapData.PieceInfo.Keys.ToList ();
		for (int i = 0; i < pieceKeyList.Count; i++) 
		{
            KeyValuePair<int, BlockColor.BlockColorEnum> keyValue = new KeyValuePair<int, BlockColor.BlockColorEnum> (pieceKeyList [i], GameInfo.CurrentMapData.BlockColors[pieceKeyList[i]]);			
			m_hintList.Add (keyValue);
        }

		// Initialize Sub Child Blocks
		int cnt = m_pieceControllerPool.Count ();
		// Pop all blocks for new ani
		for (int i = 0; i < cnt; i++) {
			BlockController bc = m_pieceControllerPool.GetDirectComponent<BlockController> (i);
			bc.SetMoveEnable (true);
			bc.MakeBlockUnPop ();
		}

		// Width and height in cells of the occupied board (cells with value > 0): maximum minus
		// minimum plus one, on the x and y parts of the keys.
		int minX = GameInfo.CurrentMapData.MapInfo.Where((pair)=>pair.Value > 0).Select((pair)=>pair.Key).Max((pair)=> pair.Key) - GameInfo.CurrentMapData.MapInfo.Where((pair)=>pair.Value > 0).Select((pair)=>pair.Key).Min((pair)=> pair.Key) + 1;
		int minY = GameInfo.CurrentMapData.MapInfo.Where((pair)=>pair.Value > 0).Select((pair)=>pair.Key).Max((pair)=> pair.Value) - GameInfo.CurrentMapData.MapInfo.Where((pair)=>pair.Value > 0).Select((pair)=>pair.Key).Min((pair)=> pair.Value) + 1;
		// A 5-cell board keeps scale 1, and each further cell takes 0.0625 off. For example, 9
		// cells give 1 - 4 * 0.0625 = 0.75, before GlobalDefine.LerpValue remaps the value. The
		// hint layer gets the same scale so hints line up with the board.
		m_mapScale = 1 + (Mathf.Max(minX, minY) - 5) * -0.0625f;
		m_mapScale = GlobalDefine.LerpValue (m_mapScale, 0, 2, 1, 0.85f);

		Vector3 nowScale = m_MapControllerParent.localScale;
		nowScale.x = m_mapScale;
		nowScale.y = m_mapScale;
		m_MapControllerParent.localScale = nowScale;
		m_HintControllParent.localScale = nowScale;
        

        System.GC.Collect();

        // Reopens input and the clear check for the new play.
        m_canTouchBlock = true;
		m_alreadyShownGameEndCheck = false;
	}

	/// <summary>
	/// Counts distinct values: [-1, 0, 0, 1] gives 3.
	/// </summary>
	int GetSizeOfBlocks(List<int> list)
	{
		List<int> temp = new List<int>();
		for (int i = 0; i < list.Count; i++)
		{
			if (temp.Contains(list[i]))
			{
				continue;
			}

			temp.Add(list[i]);
		}

		return temp.Count;
	}

	/// <summary>
	/// Sets the title, hint button, background and timer for the current play type.
	/// </summary>
	public void InitializeUI()
	{
		if (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.NormalGame)
		{
			string fullName = GameInfo.CurrentMapData.StageName;

			// The title splits at the first space, so "Stage 3-5" gives "Stage" and "3-5". A name
			// without a space makes IndexOf return -1 and Substring throw, so normal-game stage
			// names must contain one.
			string left = fullName.Substring(0, fullName.IndexOf(" "));
			string right = fullName.Substring(fullName.IndexOf(" ") + 1);
            SetTitle(left, right);
		}
		else if (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.DailyQuest)
		{
			SetTitle("Daily Quest");
		}
		else if (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.Ranking)
		{
            if (Net_ST.I.IsConnect())
                SetTitle("Score", " - " + PlayerInfo.RankingScore.ToString());
            else
                SetTitle("Offline Score", " : + " + PlayerInfo.OfflineRankScore);

        }

		// The button is hidden when the stage has no pieces left to hint.
		m_HintButton.SetActive (m_hintList.Count > 0);

        // Background index: the daily quest id minus one, the chapter class for normal games, or
        // the class parsed from the ranking stage class.
        int chapterIndex = 0;
        if (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.DailyQuest)
        {
            chapterIndex = (GameInfo.DailyQuestId - 1);
        }
        else if (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.NormalGame)
        {
            chapterIndex = (int)GameInfo.CurrentBaseData.ParentChapter.ChapterClass;
        }
        else if (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.Ranking)
        {
            chapterIndex = (int)ChapterList.StringToChapterClass(GameInfo.RankingStageClass);
        }
        m_Background.InitializeBackground(chapterIndex);

        // Timed modes show the timer; the other modes show the gem counter instead.
        bool isTimerObjectEnabled = (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.Ranking) || (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.NormalGame);
        m_StarObject.SetActive(!isTimerObjectEnabled);
        m_TimerObject.SetActive(isTimerObjectEnabled);

        if (isTimerObjectEnabled)
        {
            // Any timer from an earlier play is stopped first, so only one coroutine drives
            // m_nowTime.
            if (m_TimerCoroutine != null)
                StopCoroutine(m_TimerCoroutine);

            if (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.Ranking)
            {
                RankGameStageSelectInfoList.RankGameStageSelectInfo timerData = RankGameStageSelectInfoList.InfoList[GameInfo.RankMapIndex];

                // Ranking timers show score rewards on their ticks. Normal-game timers take their
                // data by chapter class and have no rewards.
                m_TimerCoroutine = StartCoroutine(SetTimer(timerData.MaxTime, timerData.TimeCount, timerData.TimeReward, true));
            }
            else if (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.NormalGame)
            {
                StageTimerDataList.StageTimerData timerData = StageTimerDataList.GetTimerData(ChapterList.ChapterClassToString(GameInfo.CurrentBaseData.ParentChapter.ChapterClass));

                m_TimerCoroutine = StartCoroutine(SetTimer(timerData.MaxTime, timerData.TimeCount, null, false));
            }
        }

        LoadingObjectTemp.SetActive(false);

        

    }

    /// <summary>
    /// Lays out one tick per entry in points, then counts m_nowTime down from startTime on each
    /// unpaused frame while shrinking the gauge. Tick objects are reused from m_TimerTickParent and
    /// created only when there are fewer children than points; extra children stay hidden. scores
    /// is read only when isTextType is true and then needs one entry per point.
    /// </summary>
    IEnumerator SetTimer(float startTime, List<int> points, List<int> scores, bool isTextType)
    {
        #region res_res
        float garugeLeft = -82.5f;
        float garugeWidth = 197.5f;
        #endregion

        #region timer_point_display_setting
        float yPos = -45;
        Vector2 tempVector2 = Vector2.zero;


        int count = m_TimerTickParent.childCount;
        for (int i = 0; i < count; i++)
        {
            m_TimerTickParent.GetChild(i).gameObject.SetActive(false);
        }

        for (int i = 0; i < points.Count; i++)
        {
            // 0.5초 이후로는 표기가 튀어 보여서 0.5초 이후로는 그냥 절반에 위치하게 배치시킴
            float roundedRatio = ((float)(i) * 0.5f);

            // 표기는 포인트의 1/2 지점에 존재
            tempVector2.x = garugeWidth * roundedRatio + garugeLeft;
            // Ticks are spaced half a gauge apart from the left edge: tick 0 at -82.5, tick 1 at
            // 197.5 * 0.5 - 82.5 = 16.25, and tick 2 at 115.
            tempVector2.y = yPos;

            ClockTickObj cti = null;

            if (m_TimerTickParent.childCount <= i)
            {
                cti = Instantiate(m_TimerTickObj, m_TimerTickParent, false).GetComponent<ClockTickObj>();
            }
            else
            {
                cti = m_TimerTickParent.GetChild(i).GetComponent<ClockTickObj>();
            }

            // The last flag is true only for the final tick.
            cti.Init(isTextType, tempVector2, (i + 1 >= points.Count));
            if (isTextType)
                cti.SetText("+" + scores[i]);
        }
        #endregion

        m_nowTime = startTime;
        m_isStopped = false;

        yield return null;

        float gaugeStart = 55;
        float gaugeWidth = 195;

        UIWidget gaugeObj = m_GaugeObj.GetComponent<UIWidget>();
        // The gauge is 55 fixed units plus 195 units in proportion to the time left. For example,
        // at 30 of 60 seconds it is 55 + 97.5, truncated to 152.
        gaugeObj.width = (int)(gaugeStart + gaugeWidth);

        // The lit tick starts at the last index and steps down. With points [10, 30], tick 1 stays
        // lit until time falls to points[0] = 10, and then tick 0 takes over.
        int gagueIdx = points.Count - 1;
        saveGagueIdx = gagueIdx;
        while (m_nowTime > 0)
        {
            if (!m_isStopped)
            {
                m_nowTime -= Time.deltaTime;

                // only change optimization gague
                if (gagueIdx > 0 && m_nowTime <= points[gagueIdx - 1])
                {
                    ClockTickObj point = m_TimerTickParent.GetChild(gagueIdx).GetComponent<ClockTickObj>();
                    point.SetEnable(false);

                    gagueIdx -= 1;
                    saveGagueIdx = gagueIdx;

                    point = m_TimerTickParent.GetChild(gagueIdx).GetComponent<ClockTickObj>();
                    point.SetEnable(true);
                }

                // Time below zero ends the loop before the width can go negative, and the
                // coroutine then simply finishes.
                if (m_nowTime < 0)
                    break;

                gaugeObj.width = (int)(gaugeStart + gaugeWidth * m_nowTime / startTime);
            }

            yield return null;
        }

        
    }

    /// <summary>
    /// Pressing a tray piece shows the matching drag piece at the pointer and records that spot as
    /// its return origin. It then forwards the press and disables the tray slot so the slot looks
    /// taken. Presses are ignored during the clear sequence.
    /// </summary>
    public void OnFieldBlockDown(int pieceId)
	{
        if (!m_canTouchBlock)
            return;


        BlockController pieceController = m_pieceControllerPool.GetDirectComponent<BlockController>(pieceId);
        pieceController.gameObject.SetActive(true);
        Transform tr = pieceController.transform;
        tr.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        pieceController.SetOrgPositionNow();
        pieceController.OnBlockPointerDown();

        m_fieldPieceControllerPool.GetDirectComponent<BlockController>(pieceId).SetBlockEnable(false);

    }

    /// <summary>
    /// Forwards a tray release to the drag piece with the same id.
    /// </summary>
    public void OnFieldBlockUp(int pieceId)
	{
        if (!m_canTouchBlock)
            return;


        m_pieceControllerPool.GetDirectComponent<BlockController> (pieceId).OnBlockPointerUp ();
	}

	/// <summary>
	/// Starts a drag by lifting the piece into the moving layer at board scale. Its bounds are read
	/// before reparenting. After the piece is placed at the pointer, it is raised by
	/// m_correctionValue (100 units) plus half its height so it sits above the finger. The snap
	/// flag is cleared so a press without movement cannot place the piece.
	/// </summary>
	public void OnPieceMoveStart(int pieceId)
	{
		m_movePieceId = pieceId;
		m_lastMousePosition = (Vector2)(Input.mousePosition);

		BlockController movingPieceController = m_pieceControllerPool.GetDirectComponent<BlockController> (pieceId);
		Transform tr = movingPieceController.transform;

		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(tr.parent, tr);

		tr.SetParent (m_MovingPieceControllParent);
		movingPieceController.SetScale (m_mapScale);
		movingPieceController.SetBlockScale (1);
		tr.position = m_MainCamera.ScreenToWorldPoint (Input.mousePosition);
        Vector3 pos = tr.localPosition;
        pos += (Vector3)m_correctionValue;
        pos.y += bounds.size.y * 0.5f;
        tr.localPosition = pos;
        m_isCanMoveNearMapBlock = false;
	}

	/// <summary>
	/// Ends the drag and returns whether the piece was placed. A placed piece snaps to the cell
	/// MoveChecker found, is retagged as moved and triggers the clear check. Otherwise it is
	/// reparented to its origin and animates back; only when that animation ends is its tray slot
	/// re-enabled and the piece hidden.
	/// </summary>
	public bool OnPieceMoveEnd(int pieceId)
	{
		m_movePieceId = -1;

		BlockController movingPieceController = m_pieceControllerPool.GetDirectComponent<BlockController> (pieceId);
		Transform tr = movingPieceController.transform;

		m_mapController.ResetMapAlpha ();
		movingPieceController.SetBlockScale (1);

        if (m_isCanMoveNearMapBlock)
        {
            SoundManager.PlayEffectSound(SoundList.Sound_Effect_BlockOn);
            tr.SetParent(m_MovedPieceControllParent);
            movingPieceController.SetPositionToNearMapBlock(m_lastNearMapBlock.transform.position);
            movingPieceController.ChangeTag(GlobalDefine.MovedBlockTag);
            CheckGameClear();
        }
        else
        {
            SoundManager.PlayEffectSound(SoundList.Sound_Effect_BlockOff);
            tr.SetParent(m_pieceOrignalParent[pieceId]);
            movingPieceController.ChangeTag(GlobalDefine.BlockTag);
            movingPieceController.MoveToZeroPosition(() =>
            {
                m_fieldPieceControllerPool.GetDirectComponent<BlockController>(pieceId).SetBlockEnable(true);
                movingPieceController.gameObject.SetActive(false);
            });
        }

		return m_isCanMoveNearMapBlock;
	}

	/// <summary>
	/// A tap on the tray area picks the enabled tray piece with the smallest GetNearValueOfPointer
	/// value, and a tie keeps the lower id. The pointer state is then aimed at that piece's nested
	/// block object and a press is simulated, so a tap near a piece starts a drag as if it had hit
	/// the piece.
	/// </summary>
	public void OnBlockFieldClicked()
	{
		Vector3 wp = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		Dictionary<int, float> nearList = new Dictionary<int, float> (GameInfo.CurrentMapData.PieceCount);
		for (int i = 0; i < GameInfo.CurrentMapData.PieceCount; i++) {
			BlockController fieldBlock = m_fieldPieceControllerPool.GetDirectComponent<BlockController> (i);
			if (fieldBlock.IsEnable == false)
				continue;
			nearList.Add (i, fieldBlock.GetNearValueOfPointer(wp));
		}

		if (nearList.Count <= 0)
			return;

		KeyValuePair<int, float> targetValuePair = nearList.Aggregate((l, r) => l.Value < r.Value ? l : r);
		// Takes the first child of the first child of the pooled object.
		GameObject obj = m_fieldPieceControllerPool.Get (targetValuePair.Key).transform.GetChild(0).GetChild (0).gameObject;

		UICamera.currentTouch.current = obj;
		UICamera.currentTouch.dragged = obj;
		UICamera.currentTouch.pressed = obj;

		obj.transform.parent.GetComponent<BlockObject_Field> ().OnPointerDown ();
	}
		
    #endregion

    #region LOGIC
    /// <summary>
    /// The board controller decides completion by raycast. On success, input is locked before the
    /// clear sequence starts.
    /// </summary>
    void CheckGameClear()
	{
        // check complete mapblock all fill
        if (m_mapController.CheckGameEndRaycast())
        {
            m_canTouchBlock = false;
            StartCoroutine(GameClearAniPlay());
        }
	}

	/// <summary>
	/// Clear sequence: stops the timer, freezes the pieces and hides hints. It then shakes the
	/// placed pieces and the board, plays the clear animation, pops the pieces and finally hands
	/// off to GoGameClear.
	/// </summary>
	IEnumerator GameClearAniPlay()
	{
		if (m_alreadyShownGameEndCheck)
			yield break;
		
		m_alreadyShownGameEndCheck = true;

        if (m_TimerCoroutine != null)
            StopCoroutine(m_TimerCoroutine);
        m_TimerCoroutine = null;

        SoundManager.PlayEffectSound(SoundList.Sound_Effect_Clear);

        int count = m_pieceControllerPool.Count();
		for (int i = 0; i < count; i++) 
		{
			BlockController bc = m_pieceControllerPool.GetDirectComponent<BlockController> (i);
			bc.SetMoveEnable (false);
		}

		m_hintControllerPool.DisableAllObjects ();

		// oxoxox shake
		yield return null;
		// get current value

		int shakeCount = 6;
		// Each shake period is 0.125 seconds and six periods run, 0.75 seconds in all. The offset
		// is 5 units times a sine that completes one cycle per period.
		float shakeTime = 0.5f / 4;
		float nowTime = 0;

		Vector2 moveVal = new Vector2 (5, 5);

		Vector2 OrgVal = m_MovedPieceControllParent.localPosition;
		while (nowTime < shakeTime * shakeCount) {
			nowTime += Time.deltaTime;
			// On the last frame both layers go back to the stored position instead of a sine
			// offset.
			if (nowTime >= shakeTime * shakeCount) {
				m_MovedPieceControllParent.localPosition = OrgVal;
                m_MapControllerParent.localPosition = OrgVal;
                yield return null;
				break;
			}
			m_MovedPieceControllParent.localPosition = OrgVal + moveVal * Mathf.Sin (Mathf.PI * 2 * nowTime / shakeTime);
            m_MapControllerParent.localPosition = m_MovedPieceControllParent.localPosition;
            yield return null;
		}

        GameClearAni.enabled = true;

		// Object Pops now
		for (int i = 0; i < count; i++) {
			BlockController bc = m_pieceControllerPool.GetDirectComponent<BlockController> (i);
			bc.MakeBlockPop ();
		}
		// The clear animation stays on for 1.5 seconds.
		yield return new WaitForSeconds(1.5f);
        GameClearAni.enabled = false;

        StartCoroutine(GoGameClear());
	}

    /// <summary>
    /// Bonus hints are checked only for normal games on a stage past the chapter's clear count, so
    /// replays earn nothing. Each bonus waits until its popup closes and the save reports back
    /// before moving on, and the clear popup opens last.
    /// </summary>
    IEnumerator GoGameClear()
    {
        // Hint, 블럭 수가 조건에 맞지 않을 시
        bool breakLoop = false;
        if (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.NormalGame && GameInfo.CurrentStageNum > (PlayerInfo.GetClearCount(GameInfo.CurrentBaseData.ParentChapter.Id)))
        {
            #region SPECIAL_STAGE_HINT
            // Every 25th stage is a gift stage.
            if (GameInfo.CurrentStageNum % 25 == 0)
            {
                SoundManager.PlayEffectSound(SoundList.Sound_Effect_Bonus);
                yield return null;

                GameObject popup = Make_Popup(m_BonusPopupPrefab, false);
                popup.SetActive(true);
                StageBonusPopup script = popup.GetComponent<StageBonusPopup>();
                script.PopupInitialize("Gift Stage Bonus!");
                script.SetBonusCountText(1);

                script.Callback_OnClose = () => {
                    Dictionary<string, string> _data = new Dictionary<string, string>();
                    // The hint count sent is one more than the current inventory.
                    _data.Add("hint", (Net_ST.I.INVEN_HINT + 1) + "");
                    _data.Add("cs_msg", "c_g : " + GameInfo.CurrentMapData.StageName + " / " + Net_ST.I.INVEN_HINT + " -> " + (Net_ST.I.INVEN_HINT + 1));
                    StartCoroutine(Net_ST.I.OFF_Save(_data, () =>
                    {
                        breakLoop = true;
                    }, false));
                };
                while (!breakLoop)
                    yield return null;
            }


            #endregion

            #region FAKE_BLOCK_HINT

            // Counts the tray cells that hold a block.
            int blockCount = 0;
            for (int y = 0; y < GameInfo.CurrentMapData.PieceMapHeight; y++)
            {
                for (int x = 0; x < GameInfo.CurrentMapData.PieceMapWidth; x++)
                {
                    int idx = GameInfo.CurrentMapData.PieceMapInfo[x, y];
                    if (idx != -1 && idx != 0)
                    {
                        blockCount++;
                    }
                }
            }

            // 가짜 블럭 비율 체크
            breakLoop = false;

            // More field blocks than fillable map cells (blocking cells aside) means the stage
            // includes decoy blocks, which earns one hint.
            if (GameInfo.CurrentMapData.MapInfo.Count(x => x.Value != (int)BlockController_Map.BlockType.Bomb) < blockCount)
            {
                SoundManager.PlayEffectSound(SoundList.Sound_Effect_Bonus);
                yield return null;
                GameObject popup = Make_Popup(m_BonusPopupPrefab, false);


                popup.SetActive(true);
                StageBonusPopup script = popup.GetComponent<StageBonusPopup>();
                script.PopupInitialize(STM.I.Trans("Fake Block Bonus!"));
                script.SetBonusCountText(1);


                script.Callback_OnClose = () => {
                    Dictionary<string, string> _data = new Dictionary<string, string>();
                    _data.Add("hint", (Net_ST.I.INVEN_HINT + 1) + "");
                    _data.Add("cs_msg", "c_f : " + GameInfo.CurrentMapData.StageName + " / " + Net_ST.I.INVEN_HINT + " -> " + (Net_ST.I.INVEN_HINT + 1));
                    StartCoroutine(Net_ST.I.OFF_Save(_data, () =>
                    {
                        breakLoop = true;
                    }, false));
                };

                while (!breakLoop)
                    yield return null;
            }
            #endregion
        }
        
        GameClearPopupTempObject.SetActive(true);
        GameClearPopupTempObject.GetComponent<GameClearPopup>().PopupInitialize(null);

    }
        
	/// <summary>
	/// The id label is set to a space first, so a call without an id clears the old text.
	/// </summary>
	void SetTitle (string name, string id = null)
	{
        m_MapIdObject.text = " ";
        if (id != null)
        {
			m_MapIdObject.gameObject.SetActive (true);
            m_MapIdObject.text = id;
		}
        
        m_MapNameObject.text = name;
	}

	/// <summary>
	/// Only shows the loading overlay.
	/// </summary>
	public void MoveToMapCreateScene()
	{
		LoadingObjectTemp.SetActive(true);
	}

    /// <summary>
    /// m_ad_playing stays true during the ad, so Update keeps the timer paused.
    /// </summary>
    IEnumerator GoToStageSelectScene_Coroutine()
    {

        if (SceneController.GetInstance().CheckAdShow())
        {
            m_ad_playing = true;
            yield return SceneController.GetInstance().ShowAd(true);
        }
        m_ad_playing = false;
        SceneController.GetInstance().SwitchSceneWithEyeCatch(m_PopupParent, SceneController.SceneList.Selection);
    }
    public void GoToStageSelectScene()
    {
        StartCoroutine(GoToStageSelectScene_Coroutine());
    }

    public void OpenSetupPopup()
	{
		Make_Popup (m_SettingPopupPrefab);
	}
		
	/// <summary>
	/// Rewarded ad for a free hint. The timer and the app-pause check are suspended until the ad
	/// result arrives. The callback always shows the result popup and resumes play; only on success
	/// does it add a hint, count the achievement and save both.
	/// </summary>
	public void FreeItemButtonClick()
	{
		GlobalInputManager.AppPauseCheck = false;
		m_isStopped = true;
        m_ad_playing = true;
        StartCoroutine(G.Ads.RewardAd.ProcessShow((result) =>

        {

            STM.I.PopupOk(this, m_PopupParent, STM.I.Trans("광고 보상"), STM.I.Trans("리워드 동영상 광고") + "\r\n" + STM.I.Trans(result.IsSuccess ? "성공" : "실패"));

            if (result.IsSuccess)
            {

                GameObject popup = Make_Popup(m_BonusPopupPrefab, false);


                popup.SetActive(true);
                StageBonusPopup script = popup.GetComponent<StageBonusPopup>();
                script.PopupInitialize("AD Bonus!");
                script.SetBonusCountText(1);
                SoundManager.PlayEffectSound(SoundList.Sound_Effect_Finish);
                // The inventory is raised locally first, so the saved value already includes the
                // new hint.
                Net_ST.I.INVEN_HINT++;
                ScriptPopupAchievement.AddValue_NoSendServer(ScriptPopupAchievement.AchievementType.SeeAds);
                Dictionary<string, string> _data = new Dictionary<string, string>();
                _data.Add("achiev_info", ScriptPopupAchievement.ToJsonString());
                _data.Add("hint", Net_ST.I.INVEN_HINT.ToString());                
                StartCoroutine(Net_ST.I.OFF_Save(_data));
            }




            m_isStopped = false;
            m_ad_playing = false;

            Debug.Log("Restart, current Time : " + m_nowTime + " Status : " + m_isStopped);

            GlobalInputManager.AppPauseCheck = true;

        }, "인게임 무료 힌트 아이템 획득 버튼"));
    }
    

	/// <summary>
	/// Sends every active drag piece, placed or not, back to its origin, and re-enables each tray
	/// slot as its return finishes. Ignored during the clear sequence.
	/// </summary>
	public void UnloadAll()
	{
        if (!m_canTouchBlock)
            return;

        int cnt = m_pieceControllerPool.Count();
		for (int i = 0; i < cnt; i++) 
		{
			BlockController movingPieceController = m_pieceControllerPool.GetDirectComponent<BlockController>(i);
            if (!movingPieceController.gameObject.activeSelf)
                continue;

			Transform tr = movingPieceController.transform;
            tr.SetParent(m_pieceOrignalParent[i]);
            movingPieceController.ChangeTag(GlobalDefine.BlockTag);
            // The loop variable is copied because the callback runs later; capturing i itself
            // would give every callback the final value of i.
            int index = i;
            movingPieceController.MoveToZeroPosition(() =>
            {
                m_fieldPieceControllerPool.GetDirectComponent<BlockController>(index).SetBlockEnable(true);
                movingPieceController.gameObject.SetActive(false);
            });
            var movingPosition = tr.localPosition;
            // z is zeroed so returned pieces stay on the UI plane.
            movingPosition.z = 0;
            tr.localPosition = movingPosition;
        }
	}
    bool checkUseHinting = false;
	/// <summary>
	/// Uses a hint when one is owned and pieces remain unhinted. With no hints owned it opens the
	/// shop, and with nothing left to hint it hides the button. checkUseHinting blocks re-entry
	/// while a hint is being used.
	/// </summary>
	public void GetHint()
	{
        if (m_alreadyShownGameEndCheck)
            return;

		if (Net_ST.I.INVEN_HINT > 0 && m_hintList.Count > 0)
		{
            if (checkUseHinting)
                return;
            checkUseHinting = true;
            // play ani
            Net_ST.I.INVEN_HINT--;

            LoadingObjectTemp.SetActive(true);
            ScriptPopupAchievement.AddValue_NoSendServer(ScriptPopupAchievement.AchievementType.UseHintItem);

            Dictionary<string, string> _data = new Dictionary<string, string>();
            _data.Add("achiev_info", ScriptPopupAchievement.ToJsonString());
            _data.Add("hint", Net_ST.I.INVEN_HINT.ToString());            
            StartCoroutine(Net_ST.I.OFF_Save(_data));


            ShowHint();
			if (m_hintList.Count <= 0)
				m_HintButton.SetActive(false);
			
			LoadingObjectTemp.SetActive (false);
            checkUseHinting = false;
		}
		else if (m_hintList.Count > 0) 
		{
            
            // open popup
            Show_ShopPopup();
		}
		else 
		{
            // hide hint button
            m_HintButton.SetActive(false);
		}
	}

    /// <summary>
    /// The shop pauses the timer until its popup is destroyed.
    /// </summary>
    public void Show_ShopPopup()
    {
        m_isStopped = true;

        GameObject popup = Make_Popup(m_PopupShop);

        popup.GetComponent<ScriptPopupShopLite>().Link_Label(m_ItemFlyDest);

        StartCoroutine(CheckPopup(popup, () =>
        {
            m_isStopped = false;
        }));
    }

	/// <summary>
	/// Reveals one random unhinted piece. A hint controller is taken at the pool's active count, so
	/// earlier hints stay visible. A hint block goes on each board cell whose MapInfo value equals
	/// the piece key, positioned on the board child with the same index. The entry is then removed
	/// so no piece is hinted twice.
	/// </summary>
	protected void ShowHint()
	{
		SoundManager.PlayEffectSound (SoundList.Sound_Effect_Item);;
        int hintIndex = UnityEngine.Random.Range(0, m_hintList.Count);
		List<KeyValuePair<int, int>> mapKeyList = GameInfo.CurrentMapData.MapInfo.Keys.ToList ();
		
		BlockController hintController = m_hintControllerPool.Get(m_hintControllerPool.ActiveCount()).GetComponent<BlockController>()
            .InitializeController (0, GlobalDefine.HintBlockTag, m_HintBlockPrefab).SetMoveEnable(false);
		for (int i = 0; i < mapKeyList.Count; i++) 
		{
			if (GameInfo.CurrentMapData.MapInfo[mapKeyList[i]] == m_hintList [hintIndex].Key) 
			{
				BlockObject_Hint hintBlock = (hintController.CreateBlockAtPosition (mapKeyList [i].Key, mapKeyList [i].Value, m_hintList [hintIndex].Value) as BlockObject_Hint);

                Debug.Log("hintIndex : " + hintIndex);

				hintBlock.ForceSetPosition (m_mapController.transform.GetChild(i).position);
				hintBlock.ShowHint ();
			}
		}

        hintController.ShowHintAni();
		hintController.gameObject.SetActive (true);
		m_hintList.RemoveAt (hintIndex);
	}

	/// <summary>
	/// 0 and 2 reload the stage through CreateMap without an eye-catch, 1 rebuilds from the already
	/// loaded map data, and 3 leaves for stage selection. After any value, the clear popup and
	/// loading overlay are hidden.
	/// </summary>
	public void GameEndPopupCallback(int i)
	{
		StartCoroutine(GameLoadingCoroutine(i));
	}

	IEnumerator GameLoadingCoroutine(int i)
	{
		switch (i)
		{
			case 0: yield return StartCoroutine(CreateMap(false)); break;
			case 1: InitializeGameManager();InitializeUI(); break;
			case 2: yield return StartCoroutine(CreateMap(false)); break;
			case 3: GoToStageSelectScene(); break;
		}
		GameClearPopupTempObject.SetActive(false);
		LoadingObjectTemp.SetActive(false);
	}

	/// <summary>
	/// Popups go under m_PopupParent at its scale. As a child there, each one counts toward
	/// PopupOpenState, which pauses the timer for as long as the popup exists.
	/// </summary>
	GameObject Make_Popup(GameObject _Prefab, bool _isMust = false)
	{		
		GameObject go = Instantiate(_Prefab) as GameObject;		
		go.SetActive(true);
		go.transform.parent = m_PopupParent;
		go.transform.localScale = m_PopupParent.localScale;
		return go;
	}

	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
	}

	public void __TEST_FUNC_GAME_FORCE_CLEAR__() 
	{
	}
	#endregion
}
