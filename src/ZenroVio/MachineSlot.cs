/*
 * Cycles a reel through a list of options and wraps at both ends. An arrow press changes selNum at
 * once, loads the new option into the sprite above or below, and plays a slide animation.
 * AnimationComplete then resets the animator and shows the selected option in the centre sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ZenroVio
{
    public class MachineSlot : MonoBehaviour
    {
        [SerializeField]
        private Animator SlotAnim;
        [SerializeField]
        private SpriteRenderer Below;
        [SerializeField]
        private SpriteRenderer Current;
        [SerializeField]
        private SpriteRenderer Above;

        private int selNum;
        [SerializeField]
        private List<SelectedSlotState> SlotOptions = new List<SelectedSlotState>();

        /// <summary>
        /// Current keeps showing the previous option until this runs.
        /// </summary>
        public void AnimationComplete()
        {
            this.SlotAnim.Play("empty");
            this.Current.sprite = this.SlotOptions[selNum].Image;
        }
        /// <summary>
        /// With three options, selNum 2 wraps to 0.
        /// </summary>
        public void SlotArrowUp()
        {
            selNum++;
            if (selNum >= this.SlotOptions.Count)
            {
                selNum = 0;
            }
            this.SlotAnim.Play("SlideUp");
            this.Below.sprite = this.SlotOptions[selNum].Image;
        }
        /// <summary>
        /// From 0, selNum wraps to Count - 1; with three options that is 2.
        /// </summary>
        public void SlotArrowDown()
        {
            selNum--;
            if (selNum < 0)
            {
                selNum = this.SlotOptions.Count - 1;
            }
            this.SlotAnim.Play("SlideDown");
            this.Above.sprite = this.SlotOptions[selNum].Image;
        }
        public SelectedSlotState GetSelected()
        {
            return this.SlotOptions[selNum];
        }
        public int GetSelectedNum()
        {
            return this.selNum;
        }
        /// <summary>
        /// There is no range check, so s must be a valid index into SlotOptions.
        /// </summary>
        public void SetSelectedNum(int s)
        {
            this.selNum = s;
            this.Current.sprite = this.SlotOptions[selNum].Image;
        }
        private void OnEnable()
        {
            SlotAnim.Play("empty");
            this.Current.sprite = this.SlotOptions[selNum].Image;
        }
    }
}
