/*
 * Holds an array of PVEntry items with a separate entry count.
 */
#pragma warning disable
public class PVTable
{
    public PVEntry[] data;
    public int numEntries;
};
