/*
 * Turns a horizontal ScrollRect into paged scrolling. Start records the content position of each
 * child page; after a drag, Update glides the content with Lerp to the neighbouring page on a
 * quick swipe, or to the nearest recorded page otherwise. Optional pagination toggles and
 * next/previous buttons jump between pages and are updated to show the current one. When both the
 * content and the pagination carry UIDynamicTable, the pagination count follows the page count.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

namespace UnityEngine.UI.Extensions
{
		[RequireComponent (typeof(ScrollRect))]
		[AddComponentMenu ("UI/Extensions/Horizontal Scroll Snap")]
		public class ScrollSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

			private Transform _screensContainer;

			private int _screens = 1;

			private int _startingScreen = 1;

			private bool _fastSwipeTimer = false;

			private int _fastSwipeCounter = 0;
			
			/// <summary>
			/// Maximum number of frames a drag may last and still count as a fast swipe.
			/// </summary>
			private int _fastSwipeTarget = 30;

			private List<Vector3> _positions;

			private ScrollRect _scroll_rect;

			private Vector3 _lerp_target;

			private bool _lerp;

			/// <summary>
			/// Content offsetMax.x, which CurrentScreen treats as the full scroll width.
			/// </summary>
			private int _containerSize;

			[Tooltip("The gameobject that contains toggles which suggest pagination. (optional)")]
			public GameObject Pagination;

			[Tooltip("Button to go to the next page. (optional)")]
			public GameObject NextButton;

			[Tooltip("Button to go to the previous page. (optional)")]
			public GameObject PrevButton;

			private Vector3 _startPosition = new Vector3 ();

			private int _currentScreen;

			public bool UseFastSwipe = true;

			/// <summary>
			/// Minimum horizontal travel, in local units, for a quick drag to change page.
			/// </summary>
			public int FastSwipeThreshold = 100;

			private bool fastSwipe = false;

			public float speedElastic = 7.5f;

			/// <summary>
			/// Set at the end of a drag so the next OnDrag re-runs OnBeginDrag and resets swipe
			/// tracking.
			/// </summary>
			private bool _startDrag = true;

            void Start ()
            {
				_scroll_rect = gameObject.GetComponent<ScrollRect> ();
				_screensContainer = _scroll_rect.content;
				_screens = _screensContainer.childCount;

				_lerp = false;

				_positions = new List<Vector3 > ();
				if (_screens > 0) {
						for (int i = 0; i < _screens; ++i) {
								// Each i/(n-1) is applied so the ScrollRect moves the content,
								// then that local position is stored; 3 pages give 0, 0.5 and 1, one page 0.
								_scroll_rect.horizontalNormalizedPosition = (float)i / Mathf.Max(_screens - 1, 1);
								_positions.Add (_screensContainer.localPosition);
						}

				}
				_scroll_rect.horizontalNormalizedPosition = (float)(_startingScreen - 1) / Mathf.Max(_screens - 1, 1);
				_containerSize = (int) _screensContainer.gameObject.GetComponent<RectTransform>().offsetMax.x;

				if (Pagination) {
						for(int i = 0; i < Pagination.transform.childCount; i++) {
							// A fresh copy on each pass, so each closure keeps its own page index.
							int index = i;
							Pagination.transform.GetChild(i).GetComponent<BaseUIButtonScript>().onClickAction = (a) => {goToScreen(index);};
						}	
				}	
				ChangeBulletsInfo (CurrentScreen ());

				if (NextButton) {
						NextButton.GetComponent<Button> ().onClick.AddListener (() => NextScreen ());
				}
	
				if (PrevButton) {
						PrevButton.GetComponent<Button> ().onClick.AddListener (() => PreviousScreen ());
				}
        }

        void Update ()
        {
				if (_lerp) {
						// Covers a fixed share of the remaining gap each frame, so the glide eases
						// out: at 7.5 and 60 fps that is about 12.5% per frame.
						_screensContainer.localPosition = Vector3.Lerp (_screensContainer.localPosition, _lerp_target, speedElastic * Time.deltaTime);
						if (Vector3.Distance (_screensContainer.localPosition, _lerp_target) < 0.005f) {
								_lerp = false;
						}
						// The bullets update once the content is within 10 units of the target,
						// before the glide fully stops.
						if (Vector3.Distance (_screensContainer.localPosition, _lerp_target) < 10) {
								ChangeBulletsInfo (CurrentScreen ());
						}
				}

				if (_fastSwipeTimer) {
						_fastSwipeCounter++;
				}
				// Resizes the pagination to match the page count and re-wires the click actions of
				// its new children.
				if (_screensContainer.GetComponent<UIDynamicTable>() != null &&  Pagination != null && Pagination.GetComponent<UIDynamicTable>() != null && Pagination.GetComponent<UIDynamicTable>().number != _screensContainer.GetComponent<UIDynamicTable>().number) {
					Pagination.GetComponent<UIDynamicTable>().number = _screensContainer.GetComponent<UIDynamicTable>().number;
					Pagination.GetComponent<UIDynamicTable>().refresh();
					ChangeBulletsInfo (CurrentScreen ());
					for(int i = 0; i < Pagination.transform.childCount; i++) {
						int index = i;
						Pagination.transform.GetChild(i).GetComponent<BaseUIButtonScript>().onClickAction = (a) => {goToScreen(index);};
					}
				}	
		}

		public void goToScreen(int index) {
			if (index != CurrentScreen()) {
				// Indices out of range go to the first or last page.
				index = Mathf.Clamp(index, 0, _screens-1);
				_lerp = true;
				_lerp_target = _positions [index];
				ChangeBulletsInfo (index);
			}
		}

        public void NextScreen ()
        {
				if (CurrentScreen () < _screens - 1) {
						_lerp = true;
						_lerp_target = _positions [CurrentScreen () + 1];
						ChangeBulletsInfo (CurrentScreen () + 1);
				}
        }

        public void PreviousScreen ()
        {
			if (CurrentScreen () > 0) {
					_lerp = true;
					_lerp_target = _positions [CurrentScreen () - 1];
					ChangeBulletsInfo (CurrentScreen () - 1);
			}
        }


		/// <summary>
		/// Steps from the page recorded at drag start, not from the live offset, so a swipe moves
		/// one page from where it began.
		/// </summary>
		private void NextScreenCommand() {
			if (_currentScreen < _screens - 1) {
				_lerp = true;
				_lerp_target = _positions [_currentScreen + 1];
				ChangeBulletsInfo (_currentScreen + 1);
			}
		}

		private void PrevScreenCommand() {
			if (_currentScreen > 0) {
				_lerp = true;
				_lerp_target = _positions [_currentScreen - 1];
				ChangeBulletsInfo (_currentScreen - 1);
			}
		}
			
		/// <summary>
		/// Returns Vector3.zero if no positions were recorded.
		/// </summary>
		private Vector3 FindClosestFrom(Vector3 start) {
			Vector3 closest = Vector3.zero;
			float distance = Mathf.Infinity;
			foreach (Vector3 position in _positions) {
				if(Vector3.Distance(start, position) < distance) {
					distance = Vector3.Distance(start, position);
					closest = position;
				}
			}
			return closest;
		}

	/// <summary>
	/// Takes the content's absolute left offset, clamped into 1..size-1, scales it by the page
	/// count and truncates: with size 2000, 3 pages and offset -1000 this gives 1.5, so page 1.
	/// </summary>
	public int CurrentScreen ()
	{
		float absPoz = Math.Abs (_screensContainer.gameObject.GetComponent<RectTransform> ().offsetMin.x);
		absPoz = Mathf.Clamp(absPoz, 1, _containerSize - 1);
		float calcValue = absPoz / _containerSize * _screens;
		return (int)calcValue;
	}
	
		/// <summary>
		/// Turns on only the toggle whose child index matches the page, and disables next or
		/// previous at the last or first page.
		/// </summary>
		private void ChangeBulletsInfo(int currentScreen) {
			if (Pagination) {
					for(int i = 0; i < Pagination.transform.childCount; i++) {
						Pagination.transform.GetChild(i).GetComponent<Toggle>().isOn = (currentScreen == i);
					}			
			}

			if (NextButton) {
					NextButton.GetComponent<Button>().interactable = (currentScreen == _screens - 1) ? false : true; 
			}
			
			if (PrevButton) {
					PrevButton.GetComponent<Button>().interactable = (currentScreen == 0) ? false : true; 
			}
		}

		private void DistributePages() {
			int offset = 0;
			int width = Screen.width;

			int newXPosition = 0;
			for (int i = 0; i < _screensContainer.transform.childCount; i++) {
				RectTransform child = _screensContainer.transform.GetChild (i).gameObject.GetComponent<RectTransform>();
				newXPosition = offset + i * width;
				child.anchoredPosition = new Vector2( newXPosition, 0 );

				child.sizeDelta = new Vector2( gameObject.GetComponent<RectTransform>().sizeDelta.x, gameObject.GetComponent<RectTransform>().sizeDelta.y);
			}

			int maxOffset = newXPosition + (offset * -1);
			
			_screensContainer.GetComponent<RectTransform> ().offsetMax = new Vector2( maxOffset, 0 );
			
		}

		public void OnBeginDrag (PointerEventData eventData)
		{
			_startPosition = _screensContainer.localPosition;
			_fastSwipeCounter = 0;
			_fastSwipeTimer = true;
			_currentScreen = CurrentScreen ();
		}

		public void OnEndDrag (PointerEventData eventData)
		{
			_startDrag = true;
				if (_scroll_rect.horizontal) {
						if (UseFastSwipe) {
								fastSwipe = false;
								_fastSwipeTimer = false;
								// A fast swipe needs both: at most _fastSwipeTarget frames and
								// more than FastSwipeThreshold units of travel.
								if (_fastSwipeCounter <= _fastSwipeTarget) {
										if (Math.Abs (_startPosition.x - _screensContainer.localPosition.x) > FastSwipeThreshold) {
												fastSwipe = true;
										}
								}
								if (fastSwipe) {
										// The content moved left of where it started, so advance
										// to the next page.
										if (_startPosition.x - _screensContainer.localPosition.x > 0) {
												NextScreenCommand ();
										} else {
												PrevScreenCommand ();
										}
								} else {
										_lerp = true;
										_lerp_target = FindClosestFrom (_screensContainer.localPosition);
								}
						} else {
								_lerp = true;
								_lerp_target = FindClosestFrom (_screensContainer.localPosition);
						}
				}
		}
		
		/// <summary>
		/// Any drag cancels a running glide.
		/// </summary>
		public void OnDrag (PointerEventData eventData)
		{
			_lerp = false;
			if (_startDrag) {
				   OnBeginDrag (eventData);
			       _startDrag = false;
		    }
		}
}
}
