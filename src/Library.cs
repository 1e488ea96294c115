/*
 * Container holding Category objects in a dictionary keyed by integer.
 */
using System.Collections.Generic;

public class Library
{
    public Dictionary<int, Category> categories;
}
