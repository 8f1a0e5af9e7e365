namespace ralletia
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;

   
    /// <summary>
    /// 数据验证类
    /// </summary>
    public class InputRangeRuleF : ValidationRule
    {
        private float m_fMin = 0;
        private float m_fMax = 0;
        public InputRangeRuleF() { }
        public float Min
        {
            get { return m_fMin; }
            set { m_fMin = value; }
        }
        public float Max
        {
            get { return m_fMax; }
            set { m_fMax = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            float f = 0;
            // The text is parsed with the binding's culture, the one it was formatted with.
            try
            {
                // Empty text stays 0 and passes only when the range includes 0; null or non-string
                // input fails through the catch.
                if (((string)value).Length > 0)
                    f = float.Parse((string)value, cultureInfo);
            }
            catch (Exception e)
            {

                return new ValidationResult(false, "输入不正确" + e.Message);
             }
            // Both bounds are inclusive; with the default 0 and 0 only zero is accepted. NaN is
            // in no range.
            if (float.IsNaN(f) || f<m_fMin || f > m_fMax)
            {
                return new ValidationResult(false,"请输入 " + Min.ToString() + " ~ " + Max.ToString() + "之间的数值！");
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
