/*
 * Component whose Start and Update hooks are empty, so it adds no runtime behaviour.
 */
using UnityEngine;

/// <summary>
/// ヘッダー・フッターを生成
/// </summary>
public class CommonHeaderFooter : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
