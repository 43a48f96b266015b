// Stand-in for the widget UI plug-in: BetterList, its list type (a List<T> with the plug-in's size name).
using System.Collections.Generic;

public class BetterList<T> : List<T> {
    public int size => Count;
}
