/*
 * Turns model data into OpenGL ES vertex and index buffers wrapped in a Material, for three
 * inputs: a binary STL byte array, an indexed facet model without texture, and a facet model with
 * texture images. The STL path parses the 84-byte header and 50-byte facets, merges corners with
 * identical coordinates and sums their facet normals, then hands the shared lists to the same
 * non-textured upload used for facet models. The textured path instead writes three separate
 * 8-float corners per triangle, uploads them with sequential indices, and turns each texture image
 * into a GL texture. The float counts per vertex declared here are also what RenderModel uses as
 * draw strides.
 */
using LanlaZa.Mobile.DataStructures;
using LanlaZa.Mobile.DataStructures.Algebra;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.DataStructures.ThreeD;
using LanlaZa.Mobile.ThreeD.Materials;
using LanlaZa.Mobile.ThreeD.Models;
using System;
using System.Collections.Generic;
using Silk.NET.OpenGLES;
using StbImageSharp;

namespace LanlaZa.Mobile.ThreeD.ModelLoaders
{
    /// <summary>
    /// This Class loads 3D model into OpenGL.
    /// </summary>
    public class ModelLoader
    {
        /// <summary>
        /// Loads an OpenGL Buffer for Painting STL Data.
        /// </summary>
        public static Material SetupSTLModel(GL gl, RenderModel model, byte[] modelData, IShaderInfo shaderInfo)
        {
            #region Get Basic Data
            // Get Facet Count
            var facetCount = BitConverter.ToInt32(modelData, 80);
            // Each facet takes 50 bytes after the 84-byte header, so a 184-byte buffer allows at
            // most (184 - 84) / 50 = 2 facets; a larger or negative count is rejected before any
            // array is sized from it.
            if (facetCount < 0 || facetCount > (modelData.Length - STL_HEADER_SIZE) / STL_FACET_SIZE)
                throw new ArgumentException("Facet count does not match the STL data length.", nameof(modelData));

            // Initial Buffer
            var triangleIndexArray = new uint[facetCount * 3];
            // The normal and vertex lists are indexed by unique-vertex slot, while
            // uniqueVertexNames holds one text key per slot in the same order, so a key's position
            // is also its slot number.
            var uniqueNormals = new List<Vector3f>();
            var uniqueVertices = new List<Vector3f>();
            var uniqueVertexNames = new List<string>();

            // Start Reading Vector Vertices
            var position = STL_HEADER_SIZE;

            // Number Of Unique Vertices
            var nUniqueVertices = 0;

            // Pad The Lists With Zeros
            for (var i = 0; i < (facetCount * 3); i++)
            {
                // The lists are padded to the worst case of every corner being distinct, so later
                // writes by slot index always land inside the list; only the first nUniqueVertices
                // slots end up meaningful.
                uniqueNormals.Add(new Vector3f(0, 0, 0));
                uniqueVertices.Add(new Vector3f(0, 0, 0));
                triangleIndexArray[i] = 0;
            }

            // Loop Through Each Facet
            for (var i = 0; i < facetCount; i++)
            {
                // Get Normal
                var normalX = BitConverter.ToSingle(modelData, position);
                // Each facet is read as 12 bytes of normal, 36 bytes for three corners and 2
                // attribute bytes that are skipped, which adds up to the 50-byte STL_FACET_SIZE.
                position += 4;
                var normalY = BitConverter.ToSingle(modelData, position);
                position += 4;
                var normalZ = BitConverter.ToSingle(modelData, position);
                position += 4;
                var normal = new Vector3f(normalX, normalY, normalZ);

                // Get Triangle Vertices
                foreach (var t in new[] { 0, 1, 2 })
                {
                    // Get Vertex
                    var vertexX = BitConverter.ToSingle(modelData, position);
                    position += 4;
                    var vertexY = BitConverter.ToSingle(modelData, position);
                    position += 4;
                    var vertexZ = BitConverter.ToSingle(modelData, position);
                    position += 4;

                    var vertex = new Vector3f(vertexX, vertexY, vertexZ);
                    // Corners count as the same vertex when the text of their three floats matches
                    // exactly, so coordinates that differ in any printed digit stay separate
                    // vertices.
                    var uniqueVertexName = vertexX + " " + vertexY + " " + vertexZ;
                    // Example: two triangles sharing an edge give six corners but four unique
                    // slots, and an index array such as 0,1,2,1,3,2, where the shared corners
                    // reuse the slot of their first appearance.
                    if (uniqueVertexNames.Contains(uniqueVertexName))
                    {
                        // Bind Triangle To Vertex
                        var index = uniqueVertexNames.IndexOf(uniqueVertexName);
                        triangleIndexArray[(i * 3) + t] = (uint)index;

                        // Smoothing the Normal with the vertex
                        uniqueNormals[index].X += normal.X;
                        uniqueNormals[index].Y += normal.Y;
                        uniqueNormals[index].Z += normal.Z;

                    }
                    else
                    {
                        // Bind Triangle To Vertex
                        triangleIndexArray[(i * 3) + t] = (uint)nUniqueVertices;

                        // Add To Vertex List
                        uniqueVertices[nUniqueVertices] = vertex;

                        // Add To Normal List
                        uniqueNormals[nUniqueVertices] = new Vector3f(normal.X, normal.Y, normal.Z);

                        // Set Equality
                        uniqueVertexNames.Add(uniqueVertexName);

                        // Increment Counter
                        nUniqueVertices++;
                    }
                }

                // Get Attribute Count
                position += 2;
            }

            #endregion Get Basic Data

            #region Opengl part
            
            // Only nUniqueVertices entries are copied into the GL vertex buffer, so the unused
            // padded slots never reach the GPU.
            var material = SetupOpenGLNonTextured(gl, nUniqueVertices, facetCount, uniqueNormals, uniqueVertices, triangleIndexArray, shaderInfo);
            // Bounds are taken from the first nUniqueVertices entries only, so the zero padding
            // does not affect the centre or the box.
            model.CalculateMinMaxBounds(uniqueVertices.GetRange(0, nUniqueVertices));

            return material;
           
            #endregion Opengl part
        }


        /// <summary>
        /// Uploads an already indexed facet model: its vertex and normal lists are shared between
        /// triangles, and the index buffer is built from each triangle's three vertex indices.
        /// </summary>
        public static Material SetupDCMNonTextured(GL gl, FacetModel model, IShaderInfo shaderInfo)
        {
          
            #region Get Basic Data

            var facetCount = model.FacetCount;
            var vertexCount = model.VertexCount;

            var verts  = model.Verts;
            var normals = model.Normals;
            var indexBuffer = new uint[facetCount*3];

            // Triangle i fills indices 3i, 3i+1 and 3i+2, so the index values must lie below
            // VertexCount for the draw to reference uploaded vertices.
            for (var i = 0; i < facetCount; i++)
            {
                indexBuffer[i*3] = (uint) model.Tris[i].V0Idx;
                indexBuffer[i*3+1] = (uint)model.Tris[i].V1Idx;
                indexBuffer[i*3+2] = (uint)model.Tris[i].V2Idx;
            }
            #endregion Get Basic Data

            #region Opengl part

            return SetupOpenGLNonTextured(gl, vertexCount, facetCount, normals, verts, indexBuffer, shaderInfo);
            #endregion Opengl part
        }

        /// <summary>
        /// Loads a textured facet model: every triangle gets its own three vertices of position,
        /// normal and texture coordinate (8 floats, 32 bytes), and each texture image becomes a GL
        /// texture of the material.
        /// </summary>
        public static unsafe Material SetupDCMTextured(GL gl, FacetModel model, IShaderInfo shaderInfo)
        {
            var facetCount = model.FacetCount;
            // Each facet takes 3 corners of 8 floats, so 10 facets need 240 floats (960 bytes) and
            // 30 indices.
            var vertexData = new float[facetCount * 3 * FLOATS_PER_TEXTURED_VERTEX];
            var indices = new uint[facetCount * 3];
            // The stride argument is floats per facet (24) and the offset argument is floats per
            // corner (8); CreateFacetAndTextureData places corner k of facet i at i * 24 + k * 8.
            CreateFacetAndTextureData(vertexData, indices, model, 3 * FLOATS_PER_TEXTURED_VERTEX, FLOATS_PER_TEXTURED_VERTEX);

            var modelObject = new Material.GLModelObjects();
            gl.GenBuffers(1, ref modelObject.VertexBuffer);
            gl.BindBuffer(GLEnum.ArrayBuffer, modelObject.VertexBuffer);
            // The array is pinned so its address stays fixed while BufferData copies it into the
            // bound GL buffer.
            fixed (float* buffer = vertexData)
                gl.BufferData(GLEnum.ArrayBuffer, (nuint)(vertexData.Length * sizeof(float)), buffer, GLEnum.StaticDraw);
            gl.BindBuffer(GLEnum.ArrayBuffer, 0);

            gl.GenBuffers(1, ref modelObject.VertexIndexBuffer);
            gl.BindBuffer(GLEnum.ElementArrayBuffer, modelObject.VertexIndexBuffer);
            fixed (uint* buffer = indices)
                gl.BufferData(GLEnum.ElementArrayBuffer, (nuint)(indices.Length * sizeof(uint)), buffer, GLEnum.StaticDraw);
            gl.BindBuffer(GLEnum.ElementArrayBuffer, 0);
            // The draw call later uses this count, which is three per facet.
            modelObject.NumberOfElements = indices.Length;

            var material = MaterialCreator.MaterialFactory(gl, shaderInfo.ShaderType, true);
            material.OpenGLModelObjects = modelObject;
            // The GL texture names are passed in the same order as model.TextureObjects.
            material.SetTextures(model.TextureObjects.Select(texture => CreateTexture(gl, texture)).ToArray());
            return material;
        }

        /// <summary>
        /// Decodes the PNG or JPEG image to RGBA, records its size on the container and uploads it.
        /// </summary>
        private static uint CreateTexture(GL gl, TextureContainer texture)
        {
            // The image is always decoded to four channels, which is why BytesPerPixel is set to 4
            // and the upload uses the Rgba format.
            var image = ImageResult.FromMemory(texture.ImageData, ColorComponents.RedGreenBlueAlpha);
            texture.Width = image.Width;
            texture.Heigth = image.Height;
            texture.BytesPerPixel = 4;

            var name = gl.GenTexture();
            gl.BindTexture(GLEnum.Texture2D, name);
            // Both filters are Linear, so only level 0 is uploaded and no mipmap levels are needed
            // for the texture to sample.
            gl.TexParameter(GLEnum.Texture2D, GLEnum.TextureMinFilter, (int)GLEnum.Linear);
            gl.TexParameter(GLEnum.Texture2D, GLEnum.TextureMagFilter, (int)GLEnum.Linear);
            gl.TexImage2D(GLEnum.Texture2D, 0, (int)GLEnum.Rgba, (uint)image.Width, (uint)image.Height, 0, GLEnum.Rgba, GLEnum.UnsignedByte, new ReadOnlySpan<byte>(image.Data));
            gl.BindTexture(GLEnum.Texture2D, 0);
            return name;
        }

        /// <summary>
        /// Interleaves position and normal into 6 floats per vertex (24 bytes), with position at
        /// float 0 and normal at float 3, the offsets RenderModel's attribute pointers expect; for
        /// 4 vertices this gives 24 floats, or 96 bytes.
        /// </summary>
        private static unsafe  Material SetupOpenGLNonTextured(GL gl, int vertexCount, int facetCount, List<Vector3f> normals, List<Vector3f> vertices, uint[] indices, IShaderInfo shaderInfo)
        {
            var vertexData = new float[vertexCount * FLOATS_PER_VERTEX_AND_NORMAL];
            for (var i = 0; i < vertexCount; i++)
            {
                vertexData[i * FLOATS_PER_VERTEX_AND_NORMAL] = vertices[i].X;
                vertexData[i * FLOATS_PER_VERTEX_AND_NORMAL + 1] = vertices[i].Y;
                vertexData[i * FLOATS_PER_VERTEX_AND_NORMAL + 2] = vertices[i].Z;
                vertexData[i * FLOATS_PER_VERTEX_AND_NORMAL + 3] = normals[i].X;
                vertexData[i * FLOATS_PER_VERTEX_AND_NORMAL + 4] = normals[i].Y;
                vertexData[i * FLOATS_PER_VERTEX_AND_NORMAL + 5] = normals[i].Z;
            }
            var modelObject = new Material.GLModelObjects();
            gl.GenBuffers(1, ref modelObject.VertexBuffer);
            gl.BindBuffer(GLEnum.ArrayBuffer, modelObject.VertexBuffer);
            fixed (float* buffer = vertexData)
               gl.BufferData(GLEnum.ArrayBuffer, (nuint)(vertexCount * FLOATS_PER_VERTEX_AND_NORMAL * sizeof(float)), buffer, GLEnum.StaticDraw);
           // Both buffers are unbound after upload so later GL calls on these targets do not write
           // into them.
           gl.BindBuffer(GLEnum.ArrayBuffer,0);

            gl.GenBuffers(1, ref modelObject.VertexIndexBuffer);           
            gl.BindBuffer(GLEnum.ElementArrayBuffer, modelObject.VertexIndexBuffer);
            fixed (uint* buffer = indices)
                gl.BufferData(GLEnum.ElementArrayBuffer, (nuint)(facetCount * 3 * sizeof(uint)), buffer, GLEnum.StaticDraw);
            gl.BindBuffer(GLEnum.ElementArrayBuffer, 0);
            
            modelObject.NumberOfElements = facetCount*3;


            var material = MaterialCreator.MaterialFactory(gl, shaderInfo.ShaderType, false);
            material.OpenGLModelObjects = modelObject;

            return material;
        }



        /// <summary>
        /// Writes three separate corners per facet, each as position, normal and texture
        /// coordinate, taking the position and normal from the vertex list by the triangle's vertex
        /// index.
        /// </summary>
        private static void CreateFacetAndTextureData(float[] vertTexAndNormData, uint[] indices, FacetModel model, int iDimVertTexAndNormData, int perVertexOffset)
        {
            var norm = model.Normals;
            var verts = model.Verts;
            var tris = model.Tris;

            for (var i = 0; i < model.FacetCount; i++)
            {
                vertTexAndNormData[i * iDimVertTexAndNormData] = verts[tris[i].V0Idx].X;
                vertTexAndNormData[i * iDimVertTexAndNormData + 1] = verts[tris[i].V0Idx].Y;
                vertTexAndNormData[i * iDimVertTexAndNormData + 2] = verts[tris[i].V0Idx].Z;

                vertTexAndNormData[i * iDimVertTexAndNormData + 3] = norm[tris[i].V0Idx].X;
                vertTexAndNormData[i * iDimVertTexAndNormData + 4] = norm[tris[i].V0Idx].Y;
                vertTexAndNormData[i * iDimVertTexAndNormData + 5] = norm[tris[i].V0Idx].Z;

                // A corner without a texture coordinate leaves floats 6 and 7 at the array's
                // default of zero.
                if (tris[i].UV0 != null)
                {
                    vertTexAndNormData[i * iDimVertTexAndNormData + 6] = tris[i].UV0.X;
                    vertTexAndNormData[i * iDimVertTexAndNormData + 7] = tris[i].UV0.Y;
                }

                vertTexAndNormData[i * iDimVertTexAndNormData + perVertexOffset] = verts[tris[i].V1Idx].X;
                vertTexAndNormData[i * iDimVertTexAndNormData + perVertexOffset + 1] = verts[tris[i].V1Idx].Y;
                vertTexAndNormData[i * iDimVertTexAndNormData + perVertexOffset + 2] = verts[tris[i].V1Idx].Z;

                vertTexAndNormData[i * iDimVertTexAndNormData + perVertexOffset + 3] = norm[tris[i].V1Idx].X;
                vertTexAndNormData[i * iDimVertTexAndNormData + perVertexOffset + 4] = norm[tris[i].V1Idx].Y;
                vertTexAndNormData[i * iDimVertTexAndNormData + perVertexOffset + 5] = norm[tris[i].V1Idx].Z;
                if (tris[i].UV1 != null)
                {
                    vertTexAndNormData[i * iDimVertTexAndNormData + perVertexOffset + 6] = tris[i].UV1.X;
                    vertTexAndNormData[i * iDimVertTexAndNormData + perVertexOffset + 7] = tris[i].UV1.Y;
                }


                vertTexAndNormData[i * iDimVertTexAndNormData + 2 * perVertexOffset] = verts[tris[i].V2Idx].X;
                vertTexAndNormData[i * iDimVertTexAndNormData + 2 * perVertexOffset + 1] = verts[tris[i].V2Idx].Y;
                vertTexAndNormData[i * iDimVertTexAndNormData + 2 * perVertexOffset + 2] = verts[tris[i].V2Idx].Z;

                vertTexAndNormData[i * iDimVertTexAndNormData + 2 * perVertexOffset + 3] = norm[tris[i].V2Idx].X;
                vertTexAndNormData[i * iDimVertTexAndNormData + 2 * perVertexOffset + 4] = norm[tris[i].V2Idx].Y;
                vertTexAndNormData[i * iDimVertTexAndNormData + 2 * perVertexOffset + 5] = norm[tris[i].V2Idx].Z;
                if (tris[i].UV2 != null)
                {

                    vertTexAndNormData[i * iDimVertTexAndNormData + 2 * perVertexOffset + 6] = tris[i].UV2.X;
                    vertTexAndNormData[i * iDimVertTexAndNormData + 2 * perVertexOffset + 7] = tris[i].UV2.Y;
                }
                // Indices simply count up from 0, because every corner already has its own slot;
                // facet 2 uses 6, 7 and 8.
                indices[i * 3] = (uint)i * 3;
                indices[i * 3 + 1] = (uint)i * 3 + 1;
                indices[i * 3 + 2] = (uint)i * 3 + 2;
            }
        }

        /// <summary>
        /// An STL header is 80 bytes of text plus a 4-byte facet count; a facet is 50 bytes.
        /// </summary>
        private const int STL_HEADER_SIZE = 84;
        private const int STL_FACET_SIZE = 50;
        internal const int FLOATS_PER_VERTEX_AND_NORMAL = 6;
        internal const int FLOATS_PER_TEXTURED_VERTEX = 8;

    }
}
