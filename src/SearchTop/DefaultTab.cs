/*
 * Enumerates three tab choices: title, search and comment.
 */
using UnityEngine;

namespace SearchTop
{
    public enum DefaultTab
    {
        title,
        search,
        comment
    }
}
