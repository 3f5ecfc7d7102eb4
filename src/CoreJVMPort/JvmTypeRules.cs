/*
 * Decides whether a non-array int may be promoted to byte or short. One overload takes Java type
 * names and the other takes single-character type codes. Both require zero dimensions on both
 * sides.
 */
namespace RENSAREN.CLSJVM.RefResolution
{
    public static class JvmTypeRules
    {
        // Convenience overload for parser string type names
        public static bool IsIntPromotableTo(string sourceType, int sourceDimensions,
            string targetType, int targetDimensions)
        {
            // E.g. ("int", 0, "short", 0) is true, but ("int", 1, "short", 1) and ("long", 0,
            // "byte", 0) are false; names are matched exactly and are case-sensitive.
            return sourceDimensions == 0
                && targetDimensions == 0
                && sourceType == "int"
                && IsIntPromotionTarget(targetType);
        }

        // Backward-compatible overload for char-code callers
        public static bool IsIntPromotableTo(char sourceCode, int sourceDimensions,
            char targetCode, int targetDimensions)
        {
            return sourceDimensions == 0
                && targetDimensions == 0
                && sourceCode == 'I'
                && IsIntPromotionTarget(targetCode);
        }

        private static bool IsIntPromotionTarget(string typeName)
        {
            return typeName == "byte" || typeName == "short";
        }

        private static bool IsIntPromotionTarget(char typeCode)
        {
            return typeCode == 'B' || typeCode == 'S';
        }
    }
}
