/*
 * Declares progress stages in order: none, dragging, API call, then display.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SearchTop
{
    internal enum APISTAT
    {
        none,
        dragStart,
        apiStart,
        apiComplete,
        displayStart,
        displaying,
        displayFinish
    }
}
