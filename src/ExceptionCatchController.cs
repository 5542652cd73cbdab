using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lives across scene loads and reports exceptions that nothing caught to the server's error_call
/// API. The report is sent from Update, on the frame loop, whichever thread threw.
/// </summary>
public class ExceptionCatchController : MonoBehaviour
{
    private readonly List<string> mPendingMessages = new List<string>();

    void Awake()
    {
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
    }

    void OnDestroy()
    {
        AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
    }

    void Update()
    {
        lock (mPendingMessages)
        {
            foreach (string message in mPendingMessages)
            {
                StartCoroutine(ErrorCallDao.DoErrorCallPostAPI(message, ErrorCallDao.ERROR_TYPE.ERROR));
            }
            mPendingMessages.Clear();
        }
    }

    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs args)
    {
        lock (mPendingMessages)
        {
            mPendingMessages.Add(Convert.ToString(args.ExceptionObject));
        }
    }
}
