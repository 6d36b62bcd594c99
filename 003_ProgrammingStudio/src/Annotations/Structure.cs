/*
 * Holds the first and last token that bound one recognized control structure.
 */
using Common.Documents.Tokens;

namespace ProgrammingStudio.Annotations {
	class Structure {
		internal Token FirstToken { get; set; }
		internal Token LastToken { get; set; }

		public Structure() {
		}
	}
}
