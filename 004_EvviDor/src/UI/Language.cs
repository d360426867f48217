/*
 * Holds one global Words instance shared by UI code; it stays null until assigned.
 */
using Krowten.Core;
using UnityEngine;

namespace EvviDor.UI
{
    public static class Language
    {
        public static Words words;
    }
}
