/*
 * Callback carrying a value as object together with its runtime type, so listeners can cast it.
 */
using System;

public delegate void StatEventHandler(object value, Type valueType);
