/*
 * Configuration object for ClassValidation, derived from DependencyObject so its three settings
 * can be set or bound in XAML; all three default to null.
 */
using System.Windows;
namespace zenlera.Vending.Core
{
    public class OLClass : DependencyObject
    {
        #region Properties
        public static readonly DependencyProperty ClassNameProperty =
            DependencyProperty.Register("ClassName", typeof(string), typeof(OLClass), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// ClassName selects the case in ClassValidation.Validate, and a name it does not know
        /// makes every validation fail.
        /// </summary>
        public string ClassName
        {
            get { return (string)GetValue(ClassNameProperty); }
            set { SetValue(ClassNameProperty, value); }
        }

        /// <summary>
        /// True: Null-Werte sind erlaubt. False oder null: Null-Werte sind nicht erlaubt.
        /// </summary>
        public static readonly DependencyProperty NullableProperty =
            DependencyProperty.Register("Nullable", typeof(bool?), typeof(OLClass), new FrameworkPropertyMetadata(null));
        public bool? Nullable
        {
            get { return (bool?)GetValue(NullableProperty); }
            set { SetValue(NullableProperty, value); }
        }

        /// <summary>
        /// Only true widens the lookups to the name or matchcode column; false and null keep them
        /// to the code column.
        /// </summary>
        public static readonly DependencyProperty AllowMatchcodeSearchProperty =
            DependencyProperty.Register("AllowMatchcodeSearch", typeof(bool?), typeof(OLClass), new FrameworkPropertyMetadata(null));
        public bool? AllowMatchcodeSearch
        {
            get { return (bool?)GetValue(AllowMatchcodeSearchProperty); }
            set { SetValue(AllowMatchcodeSearchProperty, value); }
        }
        #endregion
    }
}
