/*
 * Drives an emoji picker tied to a paint button. InitPallete binds each UserEmoji to the selector
 * with the matching index and makes the first selector current. A plain tap paints the current
 * emoji, while holding for _palleteTime seconds or starting a drag opens the board. During a drag
 * the selector under the pointer is highlighted, and when the drag ends that selector becomes
 * current and is painted.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Player = EvviDor.Client.Player;
using Vector2 = UnityEngine.Vector2;
using Tool = EvviDor.Shared.Tool;
using Transform = UnityEngine.Transform;

namespace EvviDor.UI
{
    public class EmojiPallete : MonoBehaviour
    {
        /// <summary>
        /// One slot of the board: its polygon is the hit area tested against the pointer, and its
        /// mask is the highlight.
        /// </summary>
        [System.Serializable]
        public class Selector
        {
            public int index;
            public UnityEngine.UI.Image icon;
            public PolygonCollider2D polygon;
            public Client.UserEmoji data;
            public UnityEngine.UI.Image mask;
            private bool _selected = false;

            /// <summary>
            /// Loads the sprite through AssetCache by the config's file name and activates the
            /// slot's hit polygon.
            /// </summary>
            public void SetData(Client.UserEmoji userData) {
                this.data = userData;
                this.icon.sprite = Client.AssetCache.GetEmoji<Sprite>(userData.config.file);
                this.polygon.gameObject.SetActive(true);
            }

            /// <summary>
            /// Touches the mask only when the state actually changes.
            /// </summary>
            public void SelectEffect(bool value) {
                if (_selected != value) {
                    _selected = value;
                    mask.enabled = value;
                }
            }
        }
        public Selector[] selectors;
        public GameObject paintBoard;
        private Selector _current;
        [SerializeField]
        private float _palleteTime = 2f;

        public void InitPallete(Client.UserEmoji[] datas) {
            int length = datas.Length;
            if (length < 0) {
                Debug.LogError("paint data length not match");
                return;
            }

            // Emojis whose index matches no selector are skipped. The first selector is made
            // current whether or not an emoji was bound to it.
            for (int i = 0; i < length; ++i) {
                var data = datas[i];
                var selector = FindSelector(data.index);
                if (selector != null) {
                    selector.SetData(data);
                }
            }
            SetCurrentSelector(selectors[0]);
        }

        private Selector FindSelector(int id) {
            for (int i = 0, l = selectors.Length; i < l; ++i) {
                Selector sele = selectors[i];
                if (sele.index == id) {
                    return sele;
                }
            }

            return null;
        }

        private void SetCurrentSelector(Selector selector) {
            _current = selector;
            selector.SelectEffect(true);
        }

        private void ClearSelector() {
            _current = null;
        }

        /// <summary>
        /// Paints two units to the side along x, scaled by the sign DirSign gives for the player's
        /// facing. With a sign of -1, a player at (3, 0) paints at (1, 0).
        /// </summary>
        private void PaintCurrentSelector() {
            if (_current != null) {
                var charactor = Player.local;
                var pos = charactor.position;
                var sign = Tool.Util.DirSign(charactor.behaviour.faceAngle.x);
                pos += sign * Vector2.right * 2;
                Player.local.emoji.StartPaint(pos, _current.index);
            }
        }

        private void OpenPaintBoard(bool value) {
            if (value) {
                if (!paintBoard.activeSelf) {
                    paintBoard.SetActive(true);
                }
            }
            else {
                if (paintBoard.activeSelf) {
                    paintBoard.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A tap that ends before the timer fires paints at once, and cancelling the pending Invoke
        /// keeps the board from opening after the tap.
        /// </summary>
        public void OnPaintButtonClick() {
            OpenPaintBoard(false);
            PaintCurrentSelector();
            CancelInvoke("OpenPaintBoard");
        }

        /// <summary>
        /// A parameterless wrapper is needed because Invoke and CancelInvoke call methods by name
        /// and cannot pass arguments.
        /// </summary>
        private void OpenPaintBoard() {
            OpenPaintBoard(true);
        }

        public void OnPaintButtonDown() {
            Invoke("OpenPaintBoard", _palleteTime);
        }

        /// <summary>
        /// A drag opens the board at once, so the timed open is dropped.
        /// </summary>
        public void OnPaintButtonBeginDrag() {
            OpenPaintBoard(true);
            CancelInvoke("OpenPaintBoard");
        }

        /// <summary>
        /// The event is cast to PointerEventData. Only the first selector under the pointer is
        /// taken. If there is none, the current selection stays and nothing is painted, and the
        /// board closes in either case.
        /// </summary>
        public void OnPalleteEndDrag(BaseEventData data) {
            for (int i = 0; i < selectors.Length; ++i) {
                Selector sele = selectors[i];
                if (sele.polygon.OverlapPoint(((PointerEventData)data).position)) {
                    SetCurrentSelector(sele);
                    PaintCurrentSelector();
                    break;
                }
            }

            OpenPaintBoard(false);
        }

        /// <summary>
        /// Highlights at most one selector, the first in array order whose polygon holds the
        /// pointer, and clears the highlight on all others.
        /// </summary>
        public void OnPalleteDrag(BaseEventData data) {
            bool selected = false;
            for (int i = 0; i < selectors.Length; ++i) {
                Selector sele = selectors[i];
                if (selected) {
                    sele.SelectEffect(false);
                }
                else {
                    if (sele.polygon.OverlapPoint(((PointerEventData)data).position)) {
                        sele.SelectEffect(true);
                        selected = true;
                    }
                    else {
                        sele.SelectEffect(false);
                    }
                }
            }
        }
    }
}
