/*
 * Lists the choices for what an object pool does once it overflows.
 */
using System.Collections.Concurrent;
using UnityEngine;

namespace EvviDor.Shared.Tool
{
    public enum PoolOverType
    {
        // 池溢出时，调用默认新建或不做处理
        Overflow,
        // 池溢出时，循环调用之前的对象
        Cycle,
        // 池溢出时，直接修改后再调用之前对象
        Truncate,
    }
}
