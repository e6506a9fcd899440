/*
 * Runs the bubble-popping minigame: StartGame spawns bubbles at random points inside RectArea
 * every 0.3 to 0.6 seconds until EndGame, which also runs when the main cat returns. Bubbles come
 * from a stack-based pool, created on demand and returned through ReturnPopper, while
 * CreatedPoppers keeps every bubble ever made for tap checks and shutdown. The score counts pops
 * in BubblesPopped and pays one coin every ten; the static PopCount is reported to both purchase
 * managers at the end and then cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GamePoppeer : MonoBehaviour {
	public static GamePoppeer instance = null;
	public BubblePopper prefab;
	public delegate void GamePopperEvent();
	public GamePopperEvent GameEnded;
	public RectTransform RectArea;
	public RectTransform GameArea;
	public static int PopCount;
	
	private float[] luckyValues = {60, 70, 85, 100};
	public bool OnGame = false;
	private float minXValue, maxXValue, minYValue, maxYValue;
	private List<BubblePopper> CreatedPoppers = new List<BubblePopper>();
	private Stack<BubblePopper> Poppers = new Stack<BubblePopper>();
	public int startCount = 10;
	public int BubblesPopped = 0;
	public Text ScoreText;

	#region Tap
	/// <summary>
	/// The editor reads the mouse and devices read the first touch; each active, not yet tapped
	/// bubble whose rectangle contains Input.mousePosition is tapped, so overlapping bubbles can
	/// all be tapped at once.
	/// </summary>
	void CheckBubbleInput() {
        Vector2 _inputPos = Application.isEditor ? new Vector2(Input.mousePosition.x, Input.mousePosition.y) : Input.GetTouch(0).position;

        for (int i = 0; i < CreatedPoppers.Count; i++) {
			if(CreatedPoppers[i].gameObject.activeInHierarchy){
				if(!CreatedPoppers[i].Tapped){
					RectTransform trans = CreatedPoppers[i].rectTransform;
					Debug.Log("position: " + trans.anchoredPosition + " ,size: " + trans.sizeDelta);
					if (RectTransformUtility.RectangleContainsScreenPoint(trans, Input.mousePosition ) ) {
						CreatedPoppers[i].Tap();
					}
				}
			}
		}
	}
	#endregion
	
	#region Monobehaviour
	void Update() {
		// Checks on mouse press, mouse release and on every frame with a touch, and only while a
		// game runs.
		if(OnGame && (Input.GetMouseButtonDown(0)||Input.GetMouseButtonUp(0) || Input.touchCount > 0))
			CheckBubbleInput();
	}
	
	/// <summary>
	/// Waits for SpriteManager.instance, then caches RectArea's local rect bounds as the spawn
	/// range and prewarms startCount bubbles; a second instance keeps the first as the static one.
	/// </summary>
	IEnumerator Start () {
		while(SpriteManager.instance == null){
			yield return null;
		}
		minXValue = RectArea.rect.xMin;
		maxXValue = RectArea.rect.xMax;
		minYValue = RectArea.rect.yMin;
		maxYValue = RectArea.rect.yMax;
		
		if (instance == null) {
			instance = this;
		}
		InitilizePoppers();
	}
	#endregion
	/// <summary>
	/// Increments before showing, so StartGame's -1 displays 0; the nonzero check keeps that 0 from
	/// paying, and pops 10, 20, 30 each add one coin.
	/// </summary>
	public void UpdatePopText() {
		Debug.Log(BubblesPopped);
		this.BubblesPopped ++;
		this.ScoreText.text = BubblesPopped.ToString();
		if (this.BubblesPopped != 0 && BubblesPopped % 10 == 0) {
			SoundManager.instance.PlaySound("Coin get");
			ItemManager.instance.AddCoins(1);
		}
	}
	#region Bubble Management

	IEnumerator GameRoutine() {
		while (OnGame) {
			Vector3 newPos = new Vector3(Random.Range(minXValue, maxXValue), Random.Range(minYValue, maxYValue));
			
			// Random.Range(0, 101) yields 0 to 100, so 6 of 101 values (about 6%) give a bubble
			// with no reward and the rest give a coin.
			SpawnBubble(newPos, (Random.Range(0, 101) < 6 ? eRewardType.nothing :eRewardType.coin), 0);
			yield return new WaitForSeconds(Random.Range(.3f, .6f));
		}
	}

	/// <summary>
	/// New bubbles start hidden and are recorded in CreatedPoppers, which input checks and
	/// DisablePoppers walk.
	/// </summary>
	BubblePopper CreateBubble() {
		BubblePopper newPopper = GameObject.Instantiate(prefab);
		newPopper.gameObject.SetActive(false);
		newPopper.transform.SetParent(RectArea.parent);
		CreatedPoppers.Add(newPopper);
		return newPopper;
	}

	void DisablePoppers() {
		for (int i = 0; i < CreatedPoppers.Count; i++) {
			CreatedPoppers[i].ForceDisable();
		}
	}

	void InitilizePoppers() {
		for (int i = 0; i < startCount; i++) {
			Poppers.Push(CreateBubble());
		}
	}

	void SpawnBubble(Vector3 Position, eRewardType iType, int iValue) {
		// Grows the pool by one when it runs dry, so spawning never fails for lack of bubbles.
		if (Poppers.Count <= 0) {
			Poppers.Push(CreateBubble());
		}
		BubblePopper newBubble = Poppers.Pop();
		newBubble.rewardType = iType;
		newBubble.TimeValue = iValue;
		// Parents to RectArea first so the position is read in its local space, then moves the
		// bubble under the root canvas, keeping its world position by default.
		newBubble.transform.SetParent(RectArea.transform );
		newBubble.transform.localScale = new Vector3(0.2f ,0.2f, 0.2f);
		newBubble.transform.localPosition = Position;
		newBubble.transform.SetParent(RectArea.root);
		newBubble.gameObject.SetActive(true);
		newBubble.Enable();
	}

	public void ReturnPopper(BubblePopper iPopper) {
		iPopper.gameObject.SetActive(false);
		Poppers.Push(iPopper);
	}
	#endregion
	#region Game Management
	/// <summary>
	/// Subscribes EndGame to the cat's return so the game stops on its own; EndGame unsubscribes
	/// it.
	/// </summary>
	public void StartGame() {
		OnGame = true;
		BubblesPopped = -1;
		UpdatePopText();
		GameArea.gameObject.SetActive(true);
		StartCoroutine(GameRoutine());
		Cat.maincat.CatReturnedEvent += EndGame;
	}
	
	/// <summary>
	/// Stops the spawn coroutine, hides the area and force-disables every bubble, in or out of the
	/// pool.
	/// </summary>
	public void EndGame() {
		OnGame = false;
		if(GameEnded != null)
			GameEnded();
		AnaliticsEvents.ExitPopperGame(BubblesPopped);
		AndroidPurchaseManager.instance.ReportScore(PopCount);
		IOSPurchaseManager.instance.ReportScore(PopCount);
		PopCount = 0;
		StopAllCoroutines();
		GameArea.gameObject.SetActive(false);
		DisablePoppers();
		Cat.maincat.CatReturnedEvent -= EndGame;
	}
	#endregion
}
