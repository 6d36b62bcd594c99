/*
 * Tracks IdOwner objects under unique ids and prints the live ones to the execution console; Clear
 * drops all entries but keeps the id counter running.
 */
namespace Interpreter
{
	using System.Collections.Generic;

	using Interpreter.Consoles;

	public class IdBase
	{
		private Dictionary<long, IdOwner> idOwners;
		/// <summary>
		/// Static, so ids never repeat across instances or after Clear.
		/// </summary>
		private static long nextId;

		public IdBase()
		{
			this.Clear();
		}

		internal void Register(IdOwner idOwner)
		{
			// The id must be set before Add because it is the key.
			idOwner.Id = nextId++;

			this.idOwners.Add(idOwner.Id, idOwner);
		}

		internal void Unregister(IdOwner idOwner)
		{
			this.idOwners.Remove(idOwner.Id);
		}

		internal void Clear()
		{
			this.idOwners = new Dictionary<long, IdOwner>();
		}

		internal void PrintIds()
		{
			// The second number counts every id ever issued, including unregistered ones.
			ExecutionConsole.I.WriteLine("IdBase - " + this.idOwners.Count + " active ids, " + nextId + " submitted");
			ExecutionConsole.I.IncIndent();

			foreach (IdOwner idOwner in this.idOwners.Values)
			{
				ExecutionConsole.I.WriteLine(idOwner.Id + ": " + idOwner);
			}

			ExecutionConsole.I.DecIndent();
		}
	}
}
