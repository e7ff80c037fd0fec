/*
 * Rebuilds a triangle mesh from two binary streams: a vertex stream of packed float triples and an
 * instruction stream of one-byte opcodes, some followed by vertex ids. UnCompress clears the
 * model. DoUnStrip then rewinds both streams, loads every vertex first, and applies instructions
 * one at a time until the instruction stream ends. Instructions work on a linked list of vertex
 * ids and a current-edge node kept in fields, creating facets and inserting or removing ids.
 * Opcodes that take the next sequential id draw it from a counter that starts at 0. Each step
 * depends on the list and current edge left by the step before, so instructions must be applied
 * strictly in stream order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LanlaZa.Mobile.DataStructures;
using LanlaZa.Mobile.DataStructures.Algebra;
using LanlaZa.Mobile.DataStructures.ThreeD;

namespace LanlaZa.Mobile.DcmHandler.Encryption
{
	internal class CompressionComponent
	{
		internal int[] FacetOrderArray { get; set; }
		/// <summary>
		/// Next sequential vertex id, used by Restart, VertexList and IncreaseVertexListPointer;
		/// UnStripInit resets it to 0.
		/// </summary>
		private int _nextVertexIdToAdd;
		/// <summary>
		/// Vertex ids of the strip being built, in order; each Restart replaces the whole content.
		/// </summary>
		private LinkedList<vertexIDAndMisc> _vertexIdLinkedList;
		/// <summary>
		/// Node whose edge to its NextCyclic neighbour the next instruction works on; only a
		/// Restart sets it from scratch, so every other opcode assumes a Restart came earlier.
		/// </summary>
		private LinkedListNode<vertexIDAndMisc> _vertexIdNodeCurrentEdge;

		public void UnCompress(MemoryStream vertexStream, MemoryStream instructionStream, IFacetModel mdl)
		{
			mdl.Clear();
			DoUnStrip(vertexStream, instructionStream, mdl);
		}

		protected void DoUnStrip(MemoryStream vertexStream, MemoryStream instructionStream, IFacetModel mdl)
		{
			// Rewinding makes reading start at byte 0, whatever position the caller left the
			// streams at.
			vertexStream.Position = 0;
			instructionStream.Position = 0;
			BinaryReader vertexStreamBinaryReader = new BinaryReader(vertexStream);
			BinaryReader instructionStreamBinaryReader = new BinaryReader(instructionStream);

			// All vertices must exist before any instruction runs, because Absolute ids are
			// checked against mdl.VertexCount.
			UnStripInit(vertexStreamBinaryReader, mdl);
			bool stripCompleted = false;
			while (!stripCompleted)
				stripCompleted = UnStripStep(instructionStreamBinaryReader, mdl);
		}

		protected bool UnStripStep(BinaryReader instructionStreamBinaryReader, IFacetModel mdl)
		{
			// Running out of instruction bytes is the only way the loop in DoUnStrip ends; an
			// opcode whose payload is cut short makes BinaryReader throw EndOfStreamException
			// instead.
			if (instructionStreamBinaryReader.BaseStream.Position >= instructionStreamBinaryReader.BaseStream.Length)
			{
				_vertexIdLinkedList.Clear();
				return true; // Strip is completed.
			}

			InstructionType instructionType = InstructionType.Ignore;
			int vertexId0 = -1;
			int vertexId1 = -1;
			int vertexId2 = -1;

			LinkedListNode<vertexIDAndMisc> vertexIdNodeNewEdge = null;
			ReadInstructionFromStream(instructionStreamBinaryReader, ref instructionType, ref vertexId0, ref vertexId1, ref vertexId2);

            switch (instructionType)
            {
                // Starts a new strip from the next three sequential ids: with the counter at 0
                // this creates facet (0,1,2), the list becomes [0,1,2], the current edge is node 0
                // and the counter moves to 3.
                case InstructionType.Restart:
                    _vertexIdLinkedList.Clear();
                    mdl.FacetCreate(_nextVertexIdToAdd + 0, _nextVertexIdToAdd + 1, _nextVertexIdToAdd + 2);
                    _vertexIdLinkedList.AddLast(new vertexIDAndMisc(_nextVertexIdToAdd + 0));
                    _vertexIdLinkedList.AddLast(new vertexIDAndMisc(_nextVertexIdToAdd + 1));
                    _vertexIdLinkedList.AddLast(new vertexIDAndMisc(_nextVertexIdToAdd + 2));
                    vertexIdNodeNewEdge = _vertexIdLinkedList.First;
                    _nextVertexIdToAdd = _nextVertexIdToAdd + 3;
                    break;

                // Same as Restart, but the three ids come from the payload, so the counter is not
                // advanced.
                case InstructionType.Restart16:
                case InstructionType.Restart32:
                    _vertexIdLinkedList.Clear();
                    mdl.FacetCreate(vertexId0, vertexId1, vertexId2);
                    _vertexIdLinkedList.AddLast(new vertexIDAndMisc(vertexId0));
                    _vertexIdLinkedList.AddLast(new vertexIDAndMisc(vertexId1));
                    _vertexIdLinkedList.AddLast(new vertexIDAndMisc(vertexId2));
                    vertexIdNodeNewEdge = _vertexIdLinkedList.First;
                    break;

                // Inserts the next sequential id inside the current edge: list [0,1,2], current
                // node 0 and counter 3 give facet (3,1,0) and list [0,3,1,2], and the current edge
                // moves to node 1, the old neighbour.
                case InstructionType.VertexList:
                    vertexIdNodeNewEdge = _vertexIdNodeCurrentEdge.NextCyclic();
                    mdl.FacetCreate(_nextVertexIdToAdd, vertexIdNodeNewEdge.Value.Id, _vertexIdNodeCurrentEdge.Value.Id);
                    _vertexIdLinkedList.AddAfter(_vertexIdNodeCurrentEdge, new vertexIDAndMisc(_nextVertexIdToAdd));
                    _nextVertexIdToAdd++;
                    break;

                // Closes the triangle formed by the current node and its two neighbours, then
                // drops the current node: list [a,b,c,d] with current b gives facet (b,a,c), list
                // [a,c,d] and current c.
                case InstructionType.Previous:
                    vertexIdNodeNewEdge = _vertexIdNodeCurrentEdge.NextCyclic();
                    mdl.FacetCreate(_vertexIdNodeCurrentEdge.Value.Id, _vertexIdNodeCurrentEdge.PreviousCyclic().Value.Id, vertexIdNodeNewEdge.Value.Id);
                    _vertexIdLinkedList.Remove(_vertexIdNodeCurrentEdge);
                    break;

                // Closes the triangle over the current node's next neighbour, then drops that
                // neighbour: list [a,b,c,d] with current a gives facet (a,c,b), list [a,c,d] and
                // current c.
                case InstructionType.Next:
                    vertexIdNodeNewEdge = _vertexIdNodeCurrentEdge.NextCyclic().NextCyclic();
                    mdl.FacetCreate(_vertexIdNodeCurrentEdge.Value.Id, vertexIdNodeNewEdge.Value.Id, _vertexIdNodeCurrentEdge.NextCyclic().Value.Id);
                    _vertexIdLinkedList.Remove(_vertexIdNodeCurrentEdge.NextCyclic());
                    break;

                // Moves the current edge one node forward without creating a facet.
                case InstructionType.Ignore:
                    vertexIdNodeNewEdge = _vertexIdNodeCurrentEdge.NextCyclic();
                    break;

                case InstructionType.Absolute16:
                case InstructionType.Absolute32:

                    // Works like VertexList but takes an explicit id from the payload; the counter
                    // is untouched, and an id not below mdl.VertexCount throws.
                    vertexIdNodeNewEdge = _vertexIdNodeCurrentEdge.NextCyclic();
                    if (vertexId0 >= mdl.VertexCount)
                    {
                        throw new Exception("The vertex ID is larger than the total count of vertices.");
                    }
                    mdl.FacetCreate(vertexId0, vertexIdNodeNewEdge.Value.Id, _vertexIdNodeCurrentEdge.Value.Id);
                    _vertexIdLinkedList.AddAfter(_vertexIdNodeCurrentEdge, new vertexIDAndMisc(vertexId0));
                    break;

                // Removes the current node without creating a facet; the current edge moves to the
                // node that followed it.
                case InstructionType.Remove:
                    // When both neighbours carry the same id, dropping only the current node would
                    // leave those two equal ids next to each other.
                    if(_vertexIdNodeCurrentEdge.PreviousCyclic().Value.Id == _vertexIdNodeCurrentEdge.NextCyclic().Value.Id)
                    {
                        vertexIdNodeNewEdge = _vertexIdNodeCurrentEdge.NextCyclic();
                        //  The kind of strip the creates this instruction always have edges with the same vertex id.
                        //  Hence we must remove 2 vertexId nodes in the linked list.
                        _vertexIdLinkedList.Remove(_vertexIdNodeCurrentEdge.PreviousCyclic());
                        _vertexIdLinkedList.Remove(_vertexIdNodeCurrentEdge);
                    }
                    else
                    {
                        vertexIdNodeNewEdge = _vertexIdNodeCurrentEdge.NextCyclic();
                        _vertexIdLinkedList.Remove(_vertexIdNodeCurrentEdge);                        
                    }
                    break;

                // Skips one sequential id without using it and leaves the current edge where it
                // is.
                case InstructionType.IncreaseVertexListPointer:
                    _nextVertexIdToAdd++;
                    vertexIdNodeNewEdge = _vertexIdNodeCurrentEdge;
                    break;
                default:
                        throw new Exception("This instruction is not supported.");
            }
            // Every branch that does not throw sets vertexIdNodeNewEdge, so the current edge is
            // always replaced here.
            _vertexIdNodeCurrentEdge = vertexIdNodeNewEdge;

			return false;
		}

		/// <summary>
		/// Reads 12-byte records while at least 12 bytes remain, and ignores a shorter tail. A
		/// fresh list and a reset counter make each run start from id 0.
		/// </summary>
		protected void UnStripInit(BinaryReader vertexStreamBinaryReader, IFacetModel mdl)
        {
            _vertexIdLinkedList = new LinkedList<vertexIDAndMisc>();
            _nextVertexIdToAdd = 0;
            while (vertexStreamBinaryReader.BaseStream.Position <= vertexStreamBinaryReader.BaseStream.Length - 3 * 4)
            {
                mdl.VertexCreate(ReadVertexCoordFromStream(vertexStreamBinaryReader));
            }
		}

        /// <summary>
        /// BinaryReader reads the three floats little-endian, in X, Y, Z order.
        /// </summary>
        private Vector3f ReadVertexCoordFromStream(BinaryReader vertexStreamBinaryReader)
        {
            Vector3f vertex = new Vector3f();
            vertex.X = vertexStreamBinaryReader.ReadSingle();
            vertex.Y = vertexStreamBinaryReader.ReadSingle();
            vertex.Z = vertexStreamBinaryReader.ReadSingle();
            return vertex;
        }

        /// <summary>
        /// The opcode is one byte. Restart32 and Absolute32 carry signed 32-bit ids, and Restart16
        /// and Absolute16 carry unsigned 16-bit ids (0 to 65535). Every other opcode has no
        /// payload, which leaves the caller's ids at -1.
        /// </summary>
        private void ReadInstructionFromStream(BinaryReader instructionStreamBinaryReader, ref InstructionType instruction, ref int vertexId0, ref int vertexId1, ref int vertexId2)
        {
            instruction = (InstructionType)instructionStreamBinaryReader.ReadByte();
            switch (instruction)
            {
                case InstructionType.Restart32:
                    vertexId0 = instructionStreamBinaryReader.ReadInt32();
                    vertexId1 = instructionStreamBinaryReader.ReadInt32();
                    vertexId2 = instructionStreamBinaryReader.ReadInt32();
                    break;
                case InstructionType.Restart16:
                    vertexId0 = instructionStreamBinaryReader.ReadUInt16();
                    vertexId1 = instructionStreamBinaryReader.ReadUInt16();
                    vertexId2 = instructionStreamBinaryReader.ReadUInt16();
                    break;
                case InstructionType.Absolute16:
                    vertexId0 = instructionStreamBinaryReader.ReadUInt16();
                    break;
                case InstructionType.Absolute32:
                    vertexId0 = instructionStreamBinaryReader.ReadInt32();
                    break;
            }
        }

        /// <summary>
        /// Writes the same layout that ReadInstructionFromStream reads; the 16-bit opcodes keep
        /// only the low 16 bits of each id, so ids above 65535 need the 32-bit opcodes.
        /// </summary>
        private void WriteInstructionToStream(BinaryWriter instructionStreamBinaryWriter, InstructionType instruction, int vertexId0 = -1, int vertexId1 = -1, int vertexId2 = -1)
        {
            instructionStreamBinaryWriter.Write((byte)instruction);
            switch (instruction)
            {
                case InstructionType.Restart32:
                    instructionStreamBinaryWriter.Write(vertexId0);
                    instructionStreamBinaryWriter.Write(vertexId1);
                    instructionStreamBinaryWriter.Write(vertexId2);
                    break;
                case InstructionType.Restart16:
                    instructionStreamBinaryWriter.Write((ushort)vertexId0);
                    instructionStreamBinaryWriter.Write((ushort)vertexId1);
                    instructionStreamBinaryWriter.Write((ushort)vertexId2);
                    break;
                case InstructionType.Absolute16:
                    instructionStreamBinaryWriter.Write((ushort)vertexId0);
                    break;
                case InstructionType.Absolute32:
                    instructionStreamBinaryWriter.Write(vertexId0);
                    break;
            }
        }

        /// <summary>
        /// The values are the opcode bytes stored in the instruction stream, so renumbering them
        /// changes how existing streams are read.
        /// </summary>
        private enum InstructionType
        {
            VertexList = 0,
            Previous = 1,
            Next = 2,
            Ignore = 3,
            Restart = 4,
            Restart16 = 5,
            Restart32 = 6,
            Absolute16 = 7,
            Absolute32 = 8,
            Remove = 9,
            IncreaseVertexListPointer = 10,
        }

        private class vertexIDAndMisc
        {
            internal int Id = 0;
            internal int MiscInt = 0;
            internal vertexIDAndMisc(int id) {Id = id; }
        }
    }
}
