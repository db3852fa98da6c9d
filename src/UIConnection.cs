using UnityEngine;

/// <summary>
/// The line from a parent skill to its child in the skill tree, drawn by three UILines: from the
/// parent to the middle height, across, and on to the child.
/// </summary>
public class UIConnection : MonoBehaviour
{
    [SerializeField] private UILine[] lines;

    private bool isLearned;

    public void Generate(Vector3 from, Vector3 to)
    {
        float middle = (from.y + to.y) / 2f;
        lines[0].Init(new Vector2(from.x, (from.y + middle) / 2f), Mathf.Abs(from.y - middle), true);
        lines[1].Init(new Vector2((from.x + to.x) / 2f, middle), Mathf.Abs(to.x - from.x), false);
        lines[2].Init(new Vector2(to.x, (middle + to.y) / 2f), Mathf.Abs(middle - to.y), true);
    }

    public void ResetConnection(Color color)
    {
        isLearned = false;
        foreach (UILine line in lines)
        {
            line.Deselect(color);
        }
    }

    public void Learn(Color color)
    {
        isLearned = true;
        foreach (UILine line in lines)
        {
            line.Learn(color);
        }
    }

    public void Select()
    {
        foreach (UILine line in lines)
        {
            line.Select();
        }
    }

    public void Deselect(Color learnedColor, Color deselectColor)
    {
        foreach (UILine line in lines)
        {
            line.Deselect(isLearned ? learnedColor : deselectColor);
        }
    }
}
