namespace ClashEditor {
internal sealed class FnvHasher
    {
        /// <summary>
        /// Generates a hash of a string using the 32-bit version of the FNV hash.
        /// </summary>
        internal static uint ComputeHash(string text)
        {
            // Null returns 0, which cannot be told apart from a string whose hash is 0. An empty
            // string returns the offset basis 2166136261.
            if (text != null)
            {
                const uint FnvOffsetBasis = 2166136261;

                const uint FnvPrime = 16777619;

                unchecked
                {
                    uint hash = FnvOffsetBasis;

                    for (int i = 0;
                         i < text.Length;
                         ++i)
                    {
                        // XOR comes before the multiply, one UTF-16 char at a time rather than per
                        // byte. Unchecked arithmetic wraps modulo 2^32.
                        hash = (((uint)text[i]) ^
                                hash) * FnvPrime;
                    }

                    return hash;
                }
            }

            return 0;
        }
    }
}
