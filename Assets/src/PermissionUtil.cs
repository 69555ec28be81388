/*
 * Requests each listed Android permission that is not yet granted, one at a time, then invokes the
 * optional callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;

public class PermissionUtil
{
    public static IEnumerator Check(List<string> list, Action callback)
    {
        foreach (var item in list)
        {
            if (!Permission.HasUserAuthorizedPermission(item))
            {
                Permission.RequestUserPermission(item);
                // Waits until this permission is granted before making the next request; while it
                // stays denied, neither the loop nor the callback goes on.
                yield return new WaitUntil(() =>
                {
                    return Permission.HasUserAuthorizedPermission(item);
                });
            }
        }

        yield return 0;

        callback?.Invoke();
    }
}
