/*
 * Wraps a list of integers in a serializable class for field storage.
 */
using System.Collections.Generic;

[System.Serializable]
public class IntSet
{
    public List<int> List = new List<int>();
}
