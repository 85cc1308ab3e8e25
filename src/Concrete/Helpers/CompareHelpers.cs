/*
 * Treats two int arrays as equal when they hold the same values with the same counts in any order,
 * with null counting as empty.
 */
namespace Server.Helmets.Query.Repository.Concrete.Helpers
{
    public static class CompareHelpers
    {
        public static bool EqualIntArray(int[]? arr1, int[]? arr2)
        {
            var a1 = arr1 == null ? [] : arr1.OrderBy(x => x).ToArray();
            var a2 = arr2 == null ? [] : arr2.OrderBy(x => x).ToArray();
            return a1.SequenceEqual(a2);
        }
    }
}
