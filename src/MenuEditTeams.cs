/*
 * Lets the player pick a season and one of its teams, then edit that team's names, its shirt,
 * pants and socks colors and its logo, with a character preview showing the colors. OnMenuShow
 * restores the stored season and team under storageKey and builds the season nodes. SelectSeason
 * and BuildTeamNodes rebuild the team list, and page changes in the team scroll view drive the
 * selection and refresh the editors. Logo editing swaps the detail panel for a webcam or no-camera
 * panel, and SaveSelection writes the choice back before the menu is left.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using System.IO;

public class MenuEditTeams : Menu
{
	public Menu menuGameModeSelect;
	MenuManager menuManager;
	public Transform panelSeasonNodesLeft;
	public GameEngineSnapScrollView scrollViewSeasonsLeft;
	public GameEngineSnapScrollView scrollViewTeamsLeft;
	public Transform panelTeamNodesLeft;
	public PanelSeasonSmallPreviewNode prefabPanelSeasonNode;
	public PanelEditTeamNode prefabPanelEditTeamNode;
	public TeamDefinition leftTeamSelected;
	public SeasonDefinition leftSeasonSelected;
	public Button buttonNext;
	public Transform teamSelectBackgroundLeft;
	public Text labelQuickGame;
	public Menu menuGameSettings;
	public string storageKey;
	public GameObject characterPreview;
	public GameEngineAnimatedCharacter animatedCharacter;
	public Camera cameraCharacterPreview;
	public RawImage rawImageCharacterPreview;
	RenderTextureFormat renderTextureFormat;
	int renderTextureDepth;
	int renderTextureWidth;
	int renderTextureHeight;
	public InputField inputTeamName;
	public InputField inputTeamShort;

	public Slider sliderShirtColor;
	public Slider sliderPantsColor;
	public Slider sliderSocksColor;

	public RectTransform panelDetail;
	public RectTransform panelPhoto;
	public RectTransform panelNoCam;
	
	public PhotoRecorder photoRecorder;
	public Image imagePhotoRecorderObject;
	public RenderTexture renderedLogoTexture;
	public Sprite testSpriteEditor;
	public Image imageDetailedLogo;

	/// <summary>
	/// Palette filled in Awake; slider values are indices into it.
	/// </summary>
	public Color32[] colorArray;

	public override void Awake()
	{
		base.Awake();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		// The selected team follows the team scroll view, because each page change runs
		// OnLeftTeamChanged.
		scrollViewTeamsLeft.onPageChange += OnLeftTeamChanged;

		renderTextureFormat = cameraCharacterPreview.targetTexture.format;
		renderTextureDepth = cameraCharacterPreview.targetTexture.depth;
		renderTextureWidth = cameraCharacterPreview.targetTexture.width;
		renderTextureHeight = cameraCharacterPreview.targetTexture.height;

		// The seven steps walk from black around the color cube (+red, +green, -red, +blue,
		// -green, +red, +green), so the palette passes red, yellow, green, cyan, blue and magenta
		// and ends at white.
		Color[] colorDirsFull = new Color[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(-1, 0, 0), new Color(0, 0, 1), new Color(0, -1, 0), new Color(1, 0, 0), new Color(0, 1, 0) };
		int colorCount = 126;
		colorArray = new Color32[colorCount];
		// 126 / 7 = 18 steps per direction, which fills all 126 slots; a count such as 130 would
		// still give 18 steps and leave 4 trailing slots at their default value.
		int colorCountSingle = colorCount / 7;
		int nextColor = 0;
		Color colorBase = Color.black;

		foreach (Color colorDir in colorDirsFull)
		{
			for (int iColor = 0; iColor < colorCountSingle; iColor++)
			{
				// Each step adds 1/18 of the direction to the running color, so the first entry is
				// (1/18, 0, 0) and red reaches 1 after 18 steps.
				colorBase += new Color(colorDir.r / colorCountSingle, colorDir.g / colorCountSingle, colorDir.b / colorCountSingle);
				colorArray[nextColor++] = (Color32)colorBase;
			}
		}

		// The range 0..125 matches the palette indices, so GetColor32 can index colorArray
		// directly with a slider value.
		sliderShirtColor.minValue = 0;
		sliderShirtColor.maxValue = colorArray.Length - 1;
		sliderPantsColor.minValue = 0;
		sliderPantsColor.maxValue = colorArray.Length - 1;
		sliderSocksColor.minValue = 0;
		sliderSocksColor.maxValue = colorArray.Length - 1;
	}

	/// <summary>
	/// Rebuilds both lists every time the menu shows and always opens on the detail panel with the
	/// logo panels hidden.
	/// </summary>
	public override void OnMenuShow()
	{
		characterPreview.gameObject.SetActive(true);
		panelDetail.gameObject.SetActive(true);
		panelPhoto.gameObject.SetActive(false);
		panelNoCam.gameObject.SetActive(false);

		teamSelectBackgroundLeft.gameObject.SetActive(true);
		leftTeamSelected = null;
		leftSeasonSelected = GameEngineSingleton<PlayerProfile>.Instance.GetSeasonByName(GameEngineSingleton<GameEngineStorage>.Instance.plist.getString(storageKey + "_LeftSeason", null));

		GameEngineMisc.DestroyChildGameObjects(panelSeasonNodesLeft, true, true, true);

		// Sorts the profile's shared season list in place by sortNo, so any other code reading
		// that list also sees the new order.
		var seasonDefinitions = GameEngineSingleton<PlayerProfile>.Instance.seasonDefinitions;
		seasonDefinitions.Sort(delegate(SeasonDefinition x, SeasonDefinition y)
		{
			return x.sortNo - y.sortNo;
		});
		// After sorting, the season named SeasonSBA is moved to the front, ahead of the sortNo
		// order.
		SeasonDefinition sbaRecord = null;
		foreach (SeasonDefinition seasonDefinition in seasonDefinitions)
		{
			if (seasonDefinition.name == "SeasonSBA")
				sbaRecord = seasonDefinition;
		}

		if (sbaRecord != null)
		{
			seasonDefinitions.Remove(sbaRecord);
			seasonDefinitions.Insert(0, sbaRecord);
		}

		PanelSeasonSmallPreviewNode leftNode = null;
		foreach (SeasonDefinition seasonDefinition in seasonDefinitions)
		{
			if (!seasonDefinition.isQuickGameEligible)
				continue;

			var seasonNodeLeft = (Instantiate<GameObject>(prefabPanelSeasonNode.gameObject)).GetComponent<PanelSeasonSmallPreviewNode>();
			seasonNodeLeft.seasonDefinition = seasonDefinition;

			seasonNodeLeft.transform.SetParent(panelSeasonNodesLeft, false);
			// seasonNodeLeft is declared inside the loop, so each listener captures its own node.
			seasonNodeLeft.button.onClick.AddListener(() =>
			{
				OnLeftSeasonSelected(seasonNodeLeft);
			});
			// Picks the node of the stored season. If none was stored, leftSeasonSelected is null
			// at the first eligible season, so that season is chosen, and the assignment keeps
			// later seasons from matching. If the stored season has no node, leftNode stays null.
			if (seasonDefinition == leftSeasonSelected || leftSeasonSelected == null)
			{
				leftSeasonSelected = seasonDefinition;
				leftNode = seasonNodeLeft;
			}
		}

		// With a null leftNode this leaves the team list empty.
		SelectSeason(scrollViewTeamsLeft, panelSeasonNodesLeft, panelTeamNodesLeft, leftNode);
		
		scrollViewTeamsLeft.ScrollTo(0, false);
		scrollViewSeasonsLeft.RebuildContent();
		if (leftNode != null)
			scrollViewSeasonsLeft.ScrollToNode(leftNode.transform, false);

		// -1 is the fallback when no team is stored; a null lookup keeps leftTeamSelected
		// unchanged.
		TeamDefinition teamSelectedLeft = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(storageKey + "_LeftTeam", -1));
		if (teamSelectedLeft != null)
			leftTeamSelected = teamSelectedLeft;

		int iIndex = 0;
		if (leftTeamSelected != null)
		{
			// Finds the restored team's page by team name; if no node in this season has that
			// name, the view stays on the first page.
			foreach (Transform t in panelTeamNodesLeft)
			{
				if (t.GetComponent<PanelEditTeamNode>().teamDefinition.nameTeam == leftTeamSelected.nameTeam)
				{
					scrollViewTeamsLeft.ScrollTo(iIndex, false);
					break;
				}
				iIndex++;
			}
		}

		VerifySelection();
	}

	void VerifySelection()
	{
		if (leftTeamSelected == null)
		{
			buttonNext.interactable = false;
		}
		else
		{
			buttonNext.interactable = true;
		}
	}

	/// <summary>
	/// Destroys the old team nodes and, for a non-null season node, creates one node per team
	/// ordered by name; the season's own team list is sorted in place.
	/// </summary>
	public void BuildTeamNodes(GameEngineSnapScrollView scrollView, Transform panelTeamNodes, PanelSeasonSmallPreviewNode seasonNode)
	{
		GameEngineMisc.DestroyChildGameObjects(panelTeamNodes, true, true, true);

		if (seasonNode != null)
		{
			var teams = seasonNode.seasonDefinition.teams;
			teams.Sort(delegate(TeamDefinition x, TeamDefinition y)
			{
				return string.Compare(x.nameTeam, y.nameTeam);
			});

			foreach (TeamDefinition teamDef in teams)
			{
				var panelEditTeamNode = (Instantiate<GameObject>(prefabPanelEditTeamNode.gameObject)).GetComponent<PanelEditTeamNode>();
				panelEditTeamNode.gameMode = GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition;
				panelEditTeamNode.season = null;
				panelEditTeamNode.teamDefinition = teamDef;
				panelEditTeamNode.transform.SetParent(panelTeamNodes, false);
			}
		}

		scrollView.RebuildContent();
	}

	public override void OnMenuOpened()
	{
		base.OnMenuOpened();

		if (buttonNext.interactable)
		{
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
		}
	}

	public void SelectSeason(GameEngineSnapScrollView scrollView, Transform panelSeasonNodes, Transform panelTeamNodes, PanelSeasonSmallPreviewNode seasonNode)
	{
		// Clears the flag on every season node before marking the chosen one, so at most one node
		// is marked.
		foreach (Transform t in panelSeasonNodes)
		{
			t.GetComponent<PanelSeasonSmallPreviewNode>().selected = false;
		}

		if (seasonNode != null)
			seasonNode.selected = true;

		BuildTeamNodes(scrollView, panelTeamNodes, seasonNode);
	}

	public void OnLeftSeasonSelected(PanelSeasonSmallPreviewNode seasonNode)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		leftSeasonSelected = seasonNode.seasonDefinition;
		SelectSeason(scrollViewTeamsLeft, panelSeasonNodesLeft, panelTeamNodesLeft, seasonNode);
		// The team is cleared after the list is rebuilt for the new season, and the list returns
		// to its first page.
		leftTeamSelected = null;
		scrollViewTeamsLeft.ScrollTo(0, false);
	}

	public void OnLeftTeamChanged(int index, Transform transform)
	{
		// A null transform means no team page is current, so the selection is cleared and the
		// background is shown; otherwise the fields, sliders and preview are refreshed from the
		// node's team.
		if (transform == null)
		{
			leftTeamSelected = null;
			teamSelectBackgroundLeft.gameObject.SetActive(true);
		}
		else
		{
			var teamNode = transform.GetComponent<PanelEditTeamNode>();

			leftTeamSelected = teamNode.teamDefinition;
			teamSelectBackgroundLeft.gameObject.SetActive(false);
			UpdateTeamData();
			UpdateSliders();
			UpdateColors();
		}

		VerifySelection();
	}

	public override void OnMenuClosed()
	{
		base.OnMenuClosed();
		characterPreview.gameObject.SetActive(false);
		photoRecorder.gameObject.SetActive(false);
	}

	public void OnNextClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 = leftTeamSelected;
		GameEngineSingleton<PlayerProfile>.Instance.demo = false;
		GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame = name;
		GameEngineSingleton<PlayerProfile>.Instance.homeMatch = true;
		SaveSelection();
		menuManager.ShowMenu(menuGameSettings, true);
	}

	public void StopChangeLogo()
	{
		if (panelPhoto.gameObject.activeSelf || panelNoCam.gameObject.activeSelf)
		{
			photoRecorder.Stop();
			panelPhoto.gameObject.SetActive(false);
			panelNoCam.gameObject.SetActive(false);
			panelDetail.gameObject.SetActive(true);
			photoRecorder.gameObject.SetActive(false);
		}
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);


		// Back first leaves logo mode if it is active; only from the detail view does it save the
		// selection and return to mode select. Storage is written in both cases.
		if (panelPhoto.gameObject.activeSelf || panelNoCam.gameObject.activeSelf)
		{
			StopChangeLogo();
		}
		else
		{
			SaveSelection();
			menuManager.ShowMenu(menuGameModeSelect, true);
		}

		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}

	public void OnChangeLogoClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		panelDetail.gameObject.SetActive(false);
		// With a webcam, the recorder renders into renderedLogoTexture, the texture that
		// CaptureMaskedImage reads; without one, only the no-camera panel is shown.
		if (GameEngineSingleton<GameEngineDevice>.Instance.HasWebCam())
		{
			panelPhoto.gameObject.SetActive(true);
			photoRecorder.gameObject.SetActive(true);

			photoRecorder.renderCamera.targetTexture = renderedLogoTexture;
			photoRecorder.Play();
		}
		else
		{
			panelNoCam.gameObject.SetActive(true);
		}
	}

	public void OnPhotoClicked()
	{
		// Capture runs before the recorder stops, so it reads renderedLogoTexture as it is at the
		// click; StopChangeLogo then restores the detail panel.
		CaptureMaskedImage();

		photoRecorder.Stop();
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		StopChangeLogo();
	}

	public void CaptureMaskedImage()
	{
		// Without a selected team there is no file name or team to attach a logo to.
		if (leftTeamSelected == null)
		{
			return;
		}

		// Copy the pixels from the RenderTexture to the Texture2D
		RenderTexture.active = renderedLogoTexture;
		// Copies a 512x512 block from the active render texture, starting at its origin.
		Texture2D tex = new Texture2D(512, 512, TextureFormat.ARGB32, false);
		tex.ReadPixels(new Rect(0, 0, 512, 512), 0, 0);

		RenderTexture.active = null;
		byte[] bytes = tex.EncodeToPNG();
		Destroy(tex);

		// The file name uses the team number, so team 7 writes logo_7.png under persistentDataPath
		// and replaces any earlier logo for that team.
		File.WriteAllBytes(Application.persistentDataPath + "/logo_" + leftTeamSelected.no + ".png", bytes);

		leftTeamSelected.SetSpritePath(Application.persistentDataPath + "/logo_" + leftTeamSelected.no + ".png");

		// Refreshes the list node, then shows leftTeamSelected.logo in the detail image.
		UpdateTeamNode();
		imageDetailedLogo.sprite = leftTeamSelected.logo;
	}

	public void OnHomeClicked()
	{
		StopChangeLogo();
		SaveSelection();
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
		menuManager.ShowMenu(menuGameModeSelect, true);
	}


	public void OnOptionsClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
	}

	public void SaveSelection()
	{
		// An empty string and -1 mark no selection; -1 is also the fallback OnMenuShow uses when
		// it reads the team key.
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setString(storageKey + "_LeftSeason", leftSeasonSelected == null ? string.Empty : leftSeasonSelected.seasonName);
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(storageKey + "_LeftTeam", leftTeamSelected == null ? -1 : leftTeamSelected.no);
	}

	public void SelectSeasonLeft(int delta)
	{
		SelectDeltaSeason(delta, leftSeasonSelected, panelSeasonNodesLeft, scrollViewSeasonsLeft);
	}

	public void SelectDeltaSeason(int delta, SeasonDefinition seasonSelected, Transform panelSeasonNodes, GameEngineSnapScrollView scrollView)
	{
		Transform currentSeasonTransform = null;
		if (seasonSelected != null)
		{
			foreach (Transform t in panelSeasonNodes)
			{
				if (t.GetComponent<PanelSeasonSmallPreviewNode>().seasonDefinition.name == seasonSelected.name)
				{
					currentSeasonTransform = t;
					break;
				}
			}
		}

		if (currentSeasonTransform == null)
			return;

		// The target is the node delta places away: index 2 with delta -1 gives 1, while index 0
		// with delta -1 gives -1 and is ignored.
		int currentIndex = currentSeasonTransform.GetSiblingIndex();
		int newIndex = currentIndex + delta;
		if (newIndex >= panelSeasonNodes.childCount || newIndex < 0) return;

		Transform t2 = panelSeasonNodes.GetChild(newIndex);

		if (t2 != null)
		{
			Button currentButton = t2.GetComponent<Button>();
			if (currentButton != null)
			{
				// A submit event makes the button run its onClick listener, and so
				// OnLeftSeasonSelected, as if the player had pressed it.
				PointerEventData pointer = new PointerEventData(EventSystem.current);
				ExecuteEvents.Execute(currentButton.gameObject, pointer, ExecuteEvents.submitHandler);
			}
			scrollView.EnsureVisible(t2, false, false);
		}

	}

	public void FocusChild(GameEngineSnapScrollView scrollView)
	{
		PanelEditTeamNode targetNode = null;
		Transform panelTeamNodes = null;
		TeamDefinition teamSelected = null;
		if (scrollView == scrollViewTeamsLeft)
		{
			teamSelected = leftTeamSelected;
			panelTeamNodes = panelTeamNodesLeft;
		}

		foreach (Transform t in panelTeamNodes)
		{
			if (t.GetComponent<PanelEditTeamNode>().teamDefinition.no == teamSelected.no)
			{
				targetNode = t.GetComponent<PanelEditTeamNode>();
				break;
			}
		}
	}

	/// <summary>
	/// Matches the list node by team number and assigns its definition back to it; leftTeamSelected
	/// must be non-null, and every caller in this class checks that first.
	/// </summary>
	public void UpdateTeamNode()
	{
		PanelEditTeamNode targetNode = null;
		Transform panelTeamNodes = null;
		TeamDefinition teamSelected = null;
		teamSelected = leftTeamSelected;
		panelTeamNodes = panelTeamNodesLeft;

		foreach (Transform t in panelTeamNodes)
		{
			if (t.GetComponent<PanelEditTeamNode>().teamDefinition.no == teamSelected.no)
			{
				targetNode = t.GetComponent<PanelEditTeamNode>();
				targetNode.teamDefinition = targetNode.teamDefinition;
				break;
			}
		}
	}

	public void OnTeamNameEdited()
	{
		if (leftTeamSelected == null)
			return;

		leftTeamSelected.nameTeam = inputTeamName.text;
		UpdateTeamNode();
	}

	public void OnTeamShortNameEdited()
	{
		if (leftTeamSelected == null)
			return;

		// Short names are stored upper-cased, so "abc" is saved as "ABC".
		leftTeamSelected.nameShort = inputTeamShort.text.ToUpper();
		UpdateTeamNode();
	}

	public void ApplyColor(int part, Color32 color)
	{
		animatedCharacter.GetComponent<GameEngineAnimatedCharacterMeshUVColorizer>().ModifyColor(part, 0, color, true);
	}

	public void UpdateSliders()
	{
		// Each slider is set to the index whose palette color exactly equals the team's color.
		// With no match the slider keeps its old value, and with several matches the last index
		// wins. A team must be selected.
		for (int iIndex = 0; iIndex < colorArray.Length; iIndex++)
		{
			if (colorArray[iIndex] == leftTeamSelected.colPants1)
			{
				sliderPantsColor.value = iIndex;
			}
			if (colorArray[iIndex] == leftTeamSelected.colSocks1)
			{
				sliderSocksColor.value = iIndex;
			}
			if (colorArray[iIndex] == leftTeamSelected.colShirt1)
			{
				sliderShirtColor.value = iIndex;
			}
		}
	}

	public void UpdateColors()
	{
		if (leftTeamSelected == null)
			return;

		ApplyColor(animatedCharacter.GetComponent<GameEngineAnimatedCharacterMeshUVColorizer>().GetPartIndex("Shirt"), leftTeamSelected.colShirt1);
		// The headband uses the shirt color.
		ApplyColor(animatedCharacter.GetComponent<GameEngineAnimatedCharacterMeshUVColorizer>().GetPartIndex("Headband"), leftTeamSelected.colShirt1);
		ApplyColor(animatedCharacter.GetComponent<GameEngineAnimatedCharacterMeshUVColorizer>().GetPartIndex("Pants"), leftTeamSelected.colPants1);
		ApplyColor(animatedCharacter.GetComponent<GameEngineAnimatedCharacterMeshUVColorizer>().GetPartIndex("Socks"), leftTeamSelected.colSocks1);
	}

	public Color32 GetColor32(int color)
	{
		return colorArray[color];
	}

	public void OnShirtColorChanged()
	{
		if (leftTeamSelected == null)
			return;

		// The float value is truncated, so 17.9 selects index 17.
		leftTeamSelected.colShirt1 = GetColor32((int)sliderShirtColor.value);
		UpdateColors();
	}

	public void OnPantsColorChanged()
	{
		if (leftTeamSelected == null)
			return;

		leftTeamSelected.colPants1 = GetColor32((int)sliderPantsColor.value);
		UpdateColors();
	}

	public void OnSocksColorChanged()
	{
		if (leftTeamSelected == null)
			return;

		leftTeamSelected.colSocks1 = GetColor32((int)sliderSocksColor.value);
		UpdateColors();
	}


	public void UpdateTeamData()
	{
		inputTeamName.text = leftTeamSelected.nameTeam;
		inputTeamShort.text = leftTeamSelected.nameShort;
		imageDetailedLogo.sprite = leftTeamSelected.logo;
	}


	public void OnRevert()
	{
		if (leftTeamSelected == null)
			return;

		leftTeamSelected.Revert();
		UpdateTeamNode();
		UpdateColors();
		UpdateSliders();
		UpdateTeamData();
	}
}
