/*
 * Declares two imported script-object types built from name/value pairs; SqlThingsEvObject carries
 * the await, reply, keys, retry action and record that travel with login-error events.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace ZendeNex {
  [ScriptName("Object")][Imported][IgnoreNamespace] public sealed class ThingStore { public ThingStore(params object[] nameValuePairs) {} }
  [ScriptName("Object")][Imported][IgnoreNamespace] public sealed class SqlThingsEvObject {public Await awp; public SqlThingResult db; public Dictionary keys; public Action<Await> redo; public SqlThingData td; public SqlThingsEvObject(params object[] nameValuePairs){}}
}
