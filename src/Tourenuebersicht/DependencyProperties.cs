/*
 * Registers an attached ControlBehaviour property that any UIElement can carry, with static Set
 * and Get accessors that write and read it in the element's property store.
 */
using System.Windows;


namespace zenlera.Vending.Tourenuebersicht
{
    public class DependencyProperties
    {
        /// <summary>
        /// XAML attached-property syntax finds the Set/Get methods only when their names match the
        /// registered name.
        /// </summary>
        public static readonly DependencyProperty ControlBehaviourProperty = DependencyProperty.RegisterAttached("ControlBehaviour", typeof(ControlBehaviour), typeof(DependencyProperties));

        public static void SetControlBehaviour(UIElement _Element, ControlBehaviour _Value)
        {
            _Element.SetValue(DependencyProperties.ControlBehaviourProperty, _Value);
        }

        public static ControlBehaviour GetControlBehaviour(UIElement _Element)
        {
            return (ControlBehaviour)_Element.GetValue(DependencyProperties.ControlBehaviourProperty);
        }
    }
}
