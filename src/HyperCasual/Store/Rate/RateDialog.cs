/*
 * A star-rating dialog. Pressing a star starts a selection, dragging over other stars while
 * pressed updates the score, and releasing sends the score to RateManager.Rate and destroys the
 * dialog. The postpone action calls RateManager.Postpone instead. isAvailable, set by Show and
 * cleared by Hide, gates every pointer and postpone handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace HyperCasual.Store.Rate
{
	public class RateDialog : MonoBehaviour
	{
		/// <summary>
		/// Always within 1..5 after SetRateScore, starting at 1 from Awake.
		/// </summary>
		public int RateScore { get; private set; }
		
		[SerializeField]
		private Sprite activeSprite = null;
		
		[SerializeField]
		private Sprite inactiveSprite = null;
		
		[Space]
    	[SerializeField]
		private CanvasScaler canvas = null;

    	[SerializeField]
		private Button background = null;
		
		[SerializeField]
		private Text titleLabel = null;

		[SerializeField]
		private List<RateStar> stars = new List<RateStar>();

    	[SerializeField]
		private Color activeColor = Color.white;

		[SerializeField]
		private Color inactiveColor = Color.black;

		/// <summary>
		/// Blocks handlers after Hide, because Unity's Destroy only takes effect at the end of the
		/// frame.
		/// </summary>
		protected bool isAvailable;
		/// <summary>
		/// True between pointer-down and pointer-up, so enter events change the score only while
		/// the pointer is pressed.
		/// </summary>
		private bool isSelecting;

		private const int MinRateScore = 1;
		private const int MaxRateScore = 5;
		
		private void SetRateScore(int rate, bool animate = true)
		{
			// Example: rate 3 lights stars 0–2 and dims 3–4; a rate of 0 or 7 clamps to 1 or 5.
			this.RateScore = Mathf.Clamp(rate, MinRateScore, MaxRateScore);

			for (int i = 0; i < stars.Count; i++)
			{
				var star = stars[i];
				// Star i, counted from zero, is active when i + 1 is no more than the score.
				if (i + 1 <= this.RateScore)
				{
					star.Activate(this.activeSprite, this.activeColor, animate);
				}
				else
				{
					star.Deactivate(this.inactiveSprite, this.inactiveColor);
				}
			}
		}

		private void Awake()
		{
			this.SetRateScore(MinRateScore, false);
			this.UpdateCanvasScaler();

			InputUtility.CreateEventSystem(-1);
		}

		// ==============================================================
		// Interface
		// ==============================================================
		public virtual void Show(string title)
		{
			this.isAvailable = true;
			this.gameObject.SetActive(true);
			
			this.titleLabel.text = title;
		}

		public virtual void Hide()
		{
			this.isAvailable = false;
			// The dialog is destroyed rather than deactivated, so RateManager's cached reference
			// then compares equal to null and the next showing instantiates a new one.
			Destroy(this.gameObject);
		}
		// ==============================================================

		// ==============================================================
		// Protected Method
		// ==============================================================
		private void UpdateCanvasScaler()
		{				
			// Portrait screens use a 900×1600 reference and landscape or square screens 1600×900;
			// this is computed once in Awake.
			if (Screen.width < Screen.height)
			{
				this.canvas.referenceResolution = new Vector2(900f, 1600f);
			}
			else
			{
				this.canvas.referenceResolution = new Vector2(1600f, 900f);
			}
		}
		// ==============================================================

		// ==============================================================
		// Action
		// ==============================================================
		public void PostponeToRate()
		{
			if (!this.isAvailable) { return; }

			SettingsObject<RateManager>.Instance.Postpone();
			this.Hide();
		}

		public void OnPointerEnterAtStar(int index)
		{
			if (!this.isAvailable) { return; }

			if (this.isSelecting)
			{
				// Star indices start at zero, so the score is index + 1.
				this.SetRateScore(index + 1);
			}
		}

		public void OnPointerDownAtStar(int index)
		{
			if (!this.isAvailable) { return; }

			this.isSelecting = true;
			this.SetRateScore(index + 1);
		}

		public void OnPointerUpAtStar(int index)
		{
			if (!this.isAvailable) { return; }

			this.isSelecting = false;
			// The index argument is ignored; the RateScore chosen so far is submitted.
			SettingsObject<RateManager>.Instance.Rate(this.RateScore);
			this.Hide();
		}

		public void OnPointerExitAtStar(int index)
		{
		}
		// ==============================================================
	}
}
