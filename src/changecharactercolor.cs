/*
 * Cycles a character preview through four colour schemes of a team: indices 0 and 1 are the team's
 * two kits, and 2 and 3 are alternatives computed by the team definition. NextColor and PrevColor
 * step the index with wrap-around, either from buttons or from a horizontal swipe. Each change
 * paints the pants, socks, shirt and headband (the headband takes the shirt colour) and updates a
 * four-page indicator.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class ChangeCharacterColor : MonoBehaviour, IBeginDragHandler,IEndDragHandler, IDragHandler {
	public GameEngineAnimatedCharacter character;
	[HideInInspector] public TeamDefinition teamDefinition;
	public GameEngineScrollIndicators scrollIndicators;

	protected bool fastSwipeTimer;
	protected int fastSwipeCounter;
	protected bool fastSwipe = false;
	public int fastSwipeThreshold = 10;
	protected int fastSwipeTarget = 10;
	protected bool startDrag = true;
	protected int pageOnDragStart;
	protected Vector3 positionOnDragStart = new Vector3();
	public int colorIndex = 0;
	public int teamColorIndex = 0;

	public bool didDrag = false;

	/// <summary>
	/// An index outside 0–3 leaves all three colours black, and those are then replaced by the grey
	/// defaults. The indicator shows the colorIndex field, not the index argument.
	/// </summary>
	public void SetColor(int index) {
		if (teamDefinition != null) {
			Color col1 = Color.black, col2 = Color.black, col3 = Color.black;
			
			if (index == 0) {
				col1 = teamDefinition.colPants1;
				col2 = teamDefinition.colShirt1;
				col3 = teamDefinition.colSocks1;
			}
			else if (index == 1) {
				col1 = teamDefinition.colPants2;
				col2 = teamDefinition.colShirt2;
				col3 = teamDefinition.colSocks2;
			}
			else if (index == 2) {
				teamDefinition.CalcAlternativeColor1(ref col1, ref col2, ref col3);
			}
			else if (index == 3) { 
				teamDefinition.CalcAlternativeColor2(ref col1, ref col2, ref col3);
			}
			
			SetColor(col1, col2, col3, false);
		}
		
		scrollIndicators.SetPage(colorIndex, 4);
	}

	void SetColor(Color colPants, Color colShirt, Color colSocks, bool isGoalie) {
		// Pure black is treated as unset and swapped for dark grey, so a black kit is never shown
		// as black.
		if (colShirt == Color.black) {
			colShirt = new Color(0.3f, 0.3f, 0.3f);
		}
		if (colPants == Color.black) {
			colPants = new Color(0.2f, 0.2f, 0.2f);
		}
		if (colSocks == Color.black) {
			colSocks = new Color(0.3f, 0.3f, 0.3f);
		}
		
		var animChar = character.GetComponent<GameEngineAnimatedCharacterMeshUVColorizer>();
		// All parts are modified first, the texture is applied once, and only then is each part
		// colourized.
		animChar.ModifyColor(animChar.GetPartIndex("Pants"), teamColorIndex, colPants, false);
		animChar.ModifyColor(animChar.GetPartIndex("Socks"), teamColorIndex, colSocks, false);
		animChar.ModifyColor(animChar.GetPartIndex("Shirt"), teamColorIndex, colShirt, false);
		animChar.ModifyColor(animChar.GetPartIndex("Headband"), teamColorIndex, colShirt, false);
		animChar.ApplyTexture();
		animChar.Colorize(animChar.GetPartIndex("Pants"), teamColorIndex);
		animChar.Colorize(animChar.GetPartIndex("Socks"), teamColorIndex);
		animChar.Colorize(animChar.GetPartIndex("Shirt"), teamColorIndex);
		animChar.Colorize(animChar.GetPartIndex("Headband"), teamColorIndex);
	}
	
	public void Awake() {
		scrollIndicators.SetPage(0, 4);
	}

	public void NextColor() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        colorIndex++;
		// Wraps 3 → 0; PrevColor wraps 0 → 3.
		if (colorIndex == 4) {
			colorIndex = 0;
		}
		SetColor(colorIndex);
	}

	public void PrevColor() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        colorIndex--;
		if (colorIndex < 0) {
			colorIndex = 3;
		}
		SetColor(colorIndex);
	}

	public void OnBeginDrag(PointerEventData eventData) {
		fastSwipeCounter = 0;
		fastSwipeTimer = true;
		positionOnDragStart = eventData.position;
	}

	public void OnEndDrag(PointerEventData eventData) {
		startDrag = true;
		float pageDrag = 0;
		pageDrag = positionOnDragStart.x - eventData.position.x;
		
		fastSwipe = false;
		fastSwipeTimer = false;
		// A swipe counts when the horizontal distance exceeds fastSwipeThreshold pixels. For
		// example, a start at x = 300 and an end at x = 250 give pageDrag = 50, which is a
		// leftward swipe and calls NextColor.
		if (fastSwipeCounter <= fastSwipeTarget && Math.Abs(pageDrag) > fastSwipeThreshold) {
			fastSwipe = true;
		}
		
		if (fastSwipe) {	// swiped
			if (pageDrag > 0) {
				NextColor();
			}
			else {
				PrevColor();
			}
		}
	}

	public void OnDrag(PointerEventData eventData) {
		// The begin logic is re-run on the first drag event after each end, so the start position
		// comes from that event; OnEndDrag re-arms startDrag.
		if (startDrag) {
			OnBeginDrag(eventData);
			startDrag = false;
		}
	}
}
