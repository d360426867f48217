/*
 * Declares one public string constant, CustomOption, on the Option class.
 */
namespace Krowten.Core
{
    public class Option
    {
        public const string CustomOption = "如花似紧";
    }
}
