// Stand-in for Malee's ReorderableList (ReorderableAttribute): an inspector mark only.
using UnityEngine;

namespace Malee
{
    public sealed class ReorderableAttribute : PropertyAttribute
    {
    }
}
