/*
 * Holds one sub-feature switch with its own id, its parent feature id and an enabled flag.
 * FunctionDao looks up flags by FunctionSId. When merging new data, though, it drops old entries
 * whose FunctionLId matches an incoming one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
/// <summary>
/// 機能SのDto
/// </summary>
public class MFunctionSDto
{
    /// <summary>機能小通番</summary>
    private int functionSId;
    /// <summary>機能通番</summary>
    private int functionLId;
    /// <summary>有効フラグ</summary>
    private bool enableFlag;

    /// <summary>機能小通番</summary>
    public int FunctionSId
    {
        get { return this.functionSId; }
    }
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

    public MFunctionSDto(IDictionary<string, object> data)
    {
        // Missing keys give 0, 0 and false; enable_flag goes through Convert.ToBoolean, so either
        // 1 or true enables the entry.
        functionSId = data.ContainsKey("m_function_s_id") ? System.Convert.ToInt32(data["m_function_s_id"]) : 0;
        functionLId = data.ContainsKey("m_function_l_id") ? System.Convert.ToInt32(data["m_function_l_id"]) : 0;
        enableFlag = data.ContainsKey("enable_flag") ? System.Convert.ToBoolean(data["enable_flag"]) : false;
    }
}
