/*
 * Spins a button once while briefly enlarging it: rotation is reset, a full turn and a scale to
 * double size start together, the first to finish is awaited, then the button scales back to
 * normal. The duration is static, so every instance shares it.
 */
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Pritarix.XF.UI.Triggers
{
    public class SurveyButtonAnimationTrigger : TriggerAction<Button>
    {
        #region //fields

        private static uint _animationDurationInMilliSecond = 1000;
        #endregion


        #region //properties
        
        /// <summary>
        /// The duration in milliseconds for the animation
        /// </summary>
        public static uint AnimationDurationInMilliSecond
        {
            get
            {
                return _animationDurationInMilliSecond;
            }

            set
            {
                _animationDurationInMilliSecond = value;
            }
        }
        #endregion


        #region //methods

        #region //TriggerAction

        /// <summary>
        /// Invokes the logic associated with this trigger.
        /// </summary>
        protected override async void Invoke(Button sender)
        {
            ((VisualElement)sender).Rotation = 0;

            Task taskRotateButton = ((VisualElement)sender).RotateTo(360, AnimationDurationInMilliSecond);

            // Integer division halves the duration, dropping any remainder, so 1001 ms gives 500
            // ms for each scale step.
            Task taskScaleUpButton = ((VisualElement)sender).ScaleTo(2, AnimationDurationInMilliSecond / 2, Easing.SpringIn);

            // With the default 1000 ms the 500 ms scale-up ends first, so shrinking starts while
            // the turn continues, and both end near 1000 ms.
            await Task.WhenAny(taskScaleUpButton, taskRotateButton);

            await ((VisualElement)sender).ScaleTo(1, AnimationDurationInMilliSecond / 2, Easing.SpringIn);
        }
        #endregion

        #endregion
    }
}
