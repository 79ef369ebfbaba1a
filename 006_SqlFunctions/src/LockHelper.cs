/*
 * Static pass-through wrappers for array copying, the current thread, Monitor signalling,
 * non-generic dictionary access, key enumeration and reflective construction. Each forwards
 * directly to the framework call. The one exception is key enumeration, which treats ExtraInfoMap
 * specially.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading;
namespace SqlFunctions {
internal sealed class LockHelper {
public static void CopyBytes(byte[] source,int sourceIndex,byte[] target,int targetIndex,int length){
    // Array.Copy behaves as if through a temporary, so overlapping ranges in one array copy
    // correctly.
    System.Array.Copy((Array)source,sourceIndex,(Array)target,targetIndex,length);
}
public static Thread GetCurrentThread(){
    Thread thread=Thread.CurrentThread;
    return thread;
}
public static void PulseAll(Object target){
    // Monitor requires the caller to hold the lock on target; otherwise
    // SynchronizationLockException is thrown.
    Monitor.PulseAll(target);
}
public static void Wait(Object target,int timeout){
    // The timeout is in milliseconds. Whether the wait was signalled or timed out is discarded.
    Monitor.Wait(target,timeout);
}
public static Object GetValue(IDictionary dictionary,Object key){
    object value=dictionary[key];
    return value;
}
public static void SetValue(IDictionary dictionary,Object key,Object value){
    dictionary[key]=value;
}
public static IEnumerator GetKeyEnumerator(IDictionary dictionary){
    IEnumerator enumerator;
    // For an ExtraInfoMap, keys are enumerated from the object Clone returns rather than from the
    // map itself.
    bool notMap=!((object)dictionary is ExtraInfoMap);
    if(!notMap){
        dictionary=(IDictionary)((ExtraInfoMap)(object)dictionary).Clone();
    }
    enumerator=GetEnumerator(dictionary.Keys);
    return enumerator;
}
public static IEnumerator GetEnumerator(ICollection collection){
    IEnumerator enumerator=collection.GetEnumerator();
    return enumerator;
}
public static int GetCount(IDictionary dictionary){
    int count=dictionary.Count;
    return count;
}
public static Object CreateInstance(Type type){
    // This needs a public parameterless constructor on the given type.
    Object instance=Activator.CreateInstance(type);
    return instance;
}
}
}
