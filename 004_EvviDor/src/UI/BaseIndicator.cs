/*
 * Base for on-screen aim indicators driven by a joystick's events. BindJoystick stores the stick
 * and subscribes to it. A press shows the indicator; a normal, long or cancelled release hides it;
 * drags and cancel-state changes go to virtual hooks. SetSkill or SetAttack sizes the indicator
 * through ChangeIndicatorSize, which subclasses override. The object deactivates itself in Start,
 * so it stays hidden until the first press.
 */
using Krowten.Core;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Client;
using EvviDor.Shared.Type;

namespace EvviDor.UI
{
    public abstract class BaseIndicator : MonoBehaviour, IIdentifier
    {
        public SkillTargetType type;

        protected BaseJoystick joystick;

        protected SkillBehaviour skill;
        protected AttackBehaviour attack;
        protected Canvas canvas;
        protected BehaviourType behaviourType;

        public int id
        {
            // The target type's numeric value serves as the identifier.
            get { return (int)type; }
        }

        protected virtual void Awake()
        {
            canvas = GetComponentInParent<Canvas>();
        }

        private void Start()
        {
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            UnregisterEvents();
        }

        /// <summary>
        /// Detaches from the stick held now, removing one subscription per event. Call it before
        /// BindJoystick replaces the stick, and once for each RegisterEvents call.
        /// </summary>
        public void UnregisterEvents()
        {
            if (joystick)
            {
                joystick.OnPressDown -= Active;
                joystick.OnCancelRelease -= OnCancelRelease;
                joystick.OnCancelStay -= OnCancelStay;
                joystick.OnCancelExit -= OnCancelExit;
                joystick.OnPressUp -= Deactive;
                joystick.OnLongPressUp -= Deactive;
                joystick.OnDraging -= OnJoystickDrag;
            }
        }

        public void RegisterEvents()
        {
            if (joystick)
            {
                joystick.OnPressDown += Active;
                joystick.OnCancelRelease += OnCancelRelease;
                joystick.OnCancelStay += OnCancelStay;
                joystick.OnCancelExit += OnCancelExit;
                joystick.OnPressUp += Deactive;
                joystick.OnLongPressUp += Deactive;
                joystick.OnDraging += OnJoystickDrag;
            }
        }

        public void BindJoystick(BaseJoystick joy)
        {
            joystick = joy;

            RegisterEvents();
        }

        public void SetSkill(SkillBehaviour sb)
        {
            if (sb != null)
            {
                skill = sb;
                behaviourType = sb.btype;
                // A null behaviour leaves the earlier settings in place. Skills pass skillRadius
                // as the radius and launchRadius as the range.
                ChangeIndicatorSize(sb.config.skillRadius, sb.config.launchRadius);
            }
        }

        public void SetAttack(AttackBehaviour ab)
        {
            if (ab != null)
            {
                attack = ab;
                behaviourType = BehaviourType.Attack;
                // Attacks pass a fixed radius of 1 with attackRange as the range, and
                // behaviourType becomes Attack.
                ChangeIndicatorSize(1, ab.attackRange);
            }
        }

        protected virtual void OnJoystickDrag(BaseJoystick stick)
        {

        }

        protected virtual void Active(BaseJoystick stick)
        {
            // With no skill set, or a destroyed one, the indicator always shows. With a skill set,
            // it shows only while that component is active and enabled.
            if (!skill || skill.isActiveAndEnabled)
            {
                gameObject.SetActive(true);
            }
        }

        protected virtual void Deactive(BaseJoystick stick)
        {
            gameObject.SetActive(false);
        }

        protected virtual void OnCancelRelease(BaseJoystick stick)
        {
            gameObject.SetActive(false);
        }

        protected virtual void OnCancelExit(BaseJoystick stick)
        {

        }

        protected virtual void OnCancelStay(BaseJoystick stick)
        {

        }

        public float CalcUguiSize(RectTransform rect, float distance)
        {
            return UnityHelper.WorldSizeToUguiSize(rect, distance, canvas);
        }

        public virtual void ChangeIndicatorSize(float radius, float range)
        {

        }
    }
}
