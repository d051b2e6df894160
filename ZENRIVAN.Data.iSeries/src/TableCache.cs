/*
 * Holds three static hashtables shared across the application, each starting empty with initial
 * capacity 16.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

internal class TableCache
{
    internal static Hashtable Items = new Hashtable(0x10);
    internal static Hashtable Lookup = new Hashtable(0x10);
    internal static Hashtable Index = new Hashtable(0x10);
}
