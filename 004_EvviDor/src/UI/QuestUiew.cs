/*
 * Quest view with no members beyond those of BaseUiew<QuestUiew>.
 */
using EvviDor.UI;
using UnityEngine;

namespace EvviDor.UI
{
    public class QuestUiew : BaseUiew<QuestUiew>
    {
     
    }
}
