/*
 * Holds one feature switch, an id and an enabled flag, read from a JSON object; FunctionDao keeps
 * a list of these and looks up flags by FunctionLId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
/// <summary>
/// 機能LのDto
/// </summary>
public class MFunctionLDto
{
    /// <summary>機能通番</summary>
    private int functionLId;
    /// <summary>有効フラグ</summary>
    private bool enableFlag;

    /// <summary>機能通番</summary>
    public int FunctionLId
    {
        get { return this.functionLId; }
    }
    /// <summary>有効フラグ</summary>
    public bool EnableFlag
    {
        get { return this.enableFlag; }
    }

    public MFunctionLDto(IDictionary<string, object> data)
    {
        // A missing id gives 0 and a missing enable_flag gives false, so such an entry reads as
        // disabled.
        functionLId = data.ContainsKey("m_function_l_id") ? System.Convert.ToInt32(data["m_function_l_id"]) : 0;
        enableFlag = data.ContainsKey("enable_flag") ? System.Convert.ToBoolean(data["enable_flag"]) : false;
    }
}
