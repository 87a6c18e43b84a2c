/*
 * Gives each thread a lazily made System.Random seeded from the tick count and managed thread id.
 */
using System;
using System.Threading;

public static class ThreadSafeRandom
{
    [ThreadStatic]
    private static Random Local;
    
    public static Random ThisThreadsRandom
    {
        get { return Local ?? (Local = new Random(Environment.TickCount * 31 + Thread.CurrentThread.ManagedThreadId)); }
    }
}
