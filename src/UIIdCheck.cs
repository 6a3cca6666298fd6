/*
 * Runs an identity check dialog. Submit passes only when the name is made entirely of characters
 * in U+4E00–U+9FA5 and the ID number passes the 15- or 18-character checks. A pass stores a
 * PlayerPrefs flag and hides the dialog. A failure only shows failTip. The tourist button hides
 * the dialog without storing anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIIdCheck : UIBase
{
    public Button submitButton;
    public Button touristButton;
    public InputField nameInput;
    public InputField idNumInput;
    public GameObject failTip;

    protected override void Awake()
    {
        base.Awake();
        submitButton.onClick.AddListener(() => {
            // 判断名字和ID
            if(CheckString(nameInput.text) && CheckIdCard(idNumInput.text))
            {
                // 通过
                Finish(true);
            }
            else
            {
                // 不通过
                failTip.SetActive(true);
            }
        });
        touristButton.onClick.AddListener(() => {
            Finish(false);
        });
    }
    /// <summary>
    /// 做处理
    /// </summary>
    public void Finish(bool isPass)
    {
        if(isPass)
        {
            NorbeVexPlayerPrefs.SetBool(GlobalConstant.IS_PASS_ID_CHECK, true);
        }
        gameObject.SetActive(false);
    }

    // 检查身份证
    /// <summary>
    /// 验证身份证是否有效
    /// </summary>
    /// <param name="idNumber">身份证字符串</param>
    public static bool CheckIdCard(string idNumber)
    {
        if (idNumber.Length == 18)
        {
            bool check = CheckIdCard18(idNumber);
            return check;
        }
        else if (idNumber.Length == 15)
        {
            bool check = CheckIdCard15(idNumber);
            return check;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// 18位身份证校验码有效性检查
    /// </summary>
    /// <param name="idNumber">身份证号</param>
    private static bool CheckIdCard18(string idNumber)
    {
        // The first 17 characters must parse to at least 10^16, which forces all 17 to be digits
        // with a nonzero first digit. Replacing x or X with 0 lets only the final character be a
        // letter.
        long n = 0;
        if (long.TryParse(idNumber.Remove(17), out n) == false
            || n < Math.Pow(10, 16) || long.TryParse(idNumber.Replace('x', '0').Replace('X', '0'), out n) == false)
        {
            return false;//数字验证
        }
        string address = "11x22x35x44x53x12x23x36x45x54x13x31x37x46x61x14x32x41x50x62x15x33x42x51x63x21x34x43x52x64x65x71x81x82x91";
        // The first two digits must appear as one of the pairs in the address list.
        if (address.IndexOf(idNumber.Remove(2)) == -1)
        {
            return false;//省份验证
        }
        // Characters 6–13 are read as yyyyMMdd. Inserting at 6 before 4 keeps the second index
        // valid: "19900101" becomes "199001-01", then "1990-01-01".
        string birth = idNumber.Substring(6, 8).Insert(6, "-").Insert(4, "-");
        DateTime time = new DateTime();
        if (DateTime.TryParse(birth, out time) == false)
        {
            return false;//生日验证
        }
        string[] arrVarifyCode = "1,0,x,9,8,7,6,5,4,3,2".Split(',');
        string[] Wi = "7,9,10,5,8,4,2,1,6,3,7,9,10,5,8,4,2".Split(',');
        char[] Ai = idNumber.Remove(17).ToCharArray();
        int sum = 0;
        for (int i = 0; i < 17; i++)
        {
            sum += int.Parse(Wi[i]) * int.Parse(Ai[i].ToString());
        }
        int y = -1;
        // Only the remainder y is used; the quotient overwrites sum. y selects the expected final
        // character, so remainder 2 requires "x", compared in lower case so that "X" also passes.
        sum = Math.DivRem(sum, 11, out y);
        if (arrVarifyCode[y] != idNumber.Substring(17, 1).ToLower())
        {
            return false;//校验码验证
        }
        return true;//符合GB11643-1999标准
    }

    /// <summary>
    /// 15位身份证号码验证
    /// </summary>
    /// <param name="idNumber">身份证号</param>
    private static bool CheckIdCard15(string idNumber)
    {
        long n = 0;
        // All 15 characters must be digits with a nonzero first digit. There is no check character
        // in this format.
        if (long.TryParse(idNumber, out n) == false || n < Math.Pow(10, 14))
        {
            return false;//数字验证
        }
        string address = "11x22x35x44x53x12x23x36x45x54x13x31x37x46x61x14x32x41x50x62x15x33x42x51x63x21x34x43x52x64x65x71x81x82x91";
        if (address.IndexOf(idNumber.Remove(2)) == -1)
        {
            return false;//省份验证
        }
        // Characters 6–11 are read as yyMMdd: "900101" becomes "9001-01", then "90-01-01".
        string birth = idNumber.Substring(6, 6).Insert(4, "-").Insert(2, "-");
        DateTime time = new DateTime();
        if (DateTime.TryParse(birth, out time) == false)
        {
            return false;//生日验证
        }
        return true;//符合15位身份证标准
    }

    public bool IsChinese(char c)
    {
        return (int)c >= 0x4E00 && (int)c <= 0x9FA5;
    }

    // 检查字符串
    /// <summary>
    /// 验证中文名称是否有效
    /// </summary>
    /// <param name="str">名称字符串</param>
    public bool CheckString(string str)
    {
        char[] charStr = str.ToCharArray();
        if(str == null || charStr.Length == 0)
        {
            return false;
        }
        for (int i = 0; i < charStr.Length; i++)
        {
            if(!IsChinese(charStr[i]))
            {
                return false;
            }
        }
        return true;
    }
}
