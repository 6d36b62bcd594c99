/*
 * A document annotation that links the keyword token opening a control structure to the rectangle
 * the structure covers. Both values are set once in the constructor and are only read afterwards.
 */
using Common;
using Common.Documents.Annotations;
using Common.Documents.Tokens;

namespace ProgrammingStudio.Annotations {
	class StructureAnnotation : TextDocumentAnnotation {
		private Token definingToken;
		private IntegerRectangle area;

		internal StructureAnnotation(Token definingToken, IntegerRectangle area) {
			this.definingToken = definingToken;
			this.area = area;
		}

		public Token DefiningToken {
			get {
				return this.definingToken;
			}
		}

		public IntegerRectangle Area {
			get {
				return this.area;
			}
		}

		public override string ToString() {
			return $"[{this.definingToken.Value}: {this.area}]";
		}
	}
}
