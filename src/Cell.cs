/*
 * Integer grid coordinates with vector-style addition and subtraction and value equality. The hash
 * agrees with ==, so a cell works as a dictionary or set key.
 */
using System;

/// <summary>
/// A grid position of a room on a floor.
/// </summary>
[Serializable]
public struct Cell
{
    public int x;
    public int y;

    public Cell(int x, int y){
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Squared distance from (0, 0), with no square root: (3, 4) gives 25.
    /// </summary>
    public int SqrMagnitude { get { return x * x + y * y; } }

    public static Cell operator +(Cell a, Cell b){
        return new Cell(a.x + b.x, a.y + b.y);
    }

    public static Cell operator -(Cell a, Cell b){
        return new Cell(a.x - b.x, a.y - b.y);
    }

    public static bool operator ==(Cell a, Cell b){
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Cell a, Cell b){
        return !(a == b);
    }

    public override bool Equals(object obj){
        return obj is Cell && this == (Cell)obj;
    }

    public override int GetHashCode(){
        // Multiplication binds before XOR, so (1, 2) hashes to 397 ^ 2 = 399; equal cells always
        // give equal hashes.
        return x * 397 ^ y;
    }

    public override string ToString(){
        return "(" + x + ", " + y + ")";
    }
}
