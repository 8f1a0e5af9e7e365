/*
 * Validates a bound text field as a UInt16 inside an inclusive range. Empty text counts as 0, so
 * it passes only when Min is 0. Min and Max are exposed as float but stored as UInt16.
 */
namespace ralletia
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;

   
    /// <summary>
    /// 数据验证类
    /// </summary>
    public class InputRangeRuleU : ValidationRule
    {
        private UInt16 m_uMin = 0;
        private UInt16 m_uMax = 0;
        public InputRangeRuleU() { }
        public float Min
        {
            get { return Convert.ToSingle(m_uMin); }
            // The cast drops any fraction, so setting 12.7 stores 12.
            set { m_uMin = (UInt16)value; }
        }
        public float Max
        {
            get { return Convert.ToSingle(m_uMax); }
            set { m_uMax = (UInt16)value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            UInt16 i=0;
            // A null or non-string value throws inside this try, so it is reported as invalid
            // input.
            try
            {
                if (((string)value).Length > 0)
                    i = UInt16.Parse((string)value);
            }
            catch (Exception e)
            {

                return new ValidationResult(false, "输入不正确" + e.Message);
             }
            // Both bounds are inclusive: with Min 1 and Max 10, both 1 and 10 pass and 11 fails.
            if (i < m_uMin || i > m_uMax)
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
