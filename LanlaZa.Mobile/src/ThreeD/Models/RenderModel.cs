/*
 * Holds one model's GL material, its placement matrix and its local bounds and center, and draws
 * it in an opaque or a translucent pass. Setup goes either through the STL loader or through a
 * facet model, and both paths end by storing bounds that have not been transformed; the projected
 * bound and center properties apply the current placement matrix each time they are read. The
 * placement is set either directly or by interpolating the rotation and translation of two
 * matrices. Render binds the material's buffers with a stride chosen by whether the material has a
 * texture, and Dispose releases the material and both GL buffers.
 */
using Silk.NET.Maths;
using Silk.NET.OpenGLES;
using System;
using System.Collections.Generic;
using LanlaZa.Mobile.DataStructures;
using LanlaZa.Mobile.DataStructures.Algebra;
using LanlaZa.Mobile.DataStructures.ThreeD;
using LanlaZa.Mobile.ThreeD.Converters;
using LanlaZa.Mobile.ThreeD.Materials;
using LanlaZa.Mobile.ThreeD.ModelLoaders;
using LanlaZa.Mobile.ThreeD.ThreeDHandlers;
using DentalModel = LanlaZa.Mobile.DataStructures.Model.DentalModel;
using ModelType = LanlaZa.Mobile.DataStructures.Model.ModelType;
using IShaderInfo = LanlaZa.Mobile.DataStructures.Model.IShaderInfo;

namespace LanlaZa.Mobile.ThreeD.Models
{
    /// <summary>
    /// Holds the information that is required for the DentalModel to be rendered.
    /// </summary>
    public class RenderModel
    {
        public ModelType ModelType { get; set; }
        public Material Material { get; set; }

        /// <summary>
        /// Bounds and center are stored in model coordinates, and the projected properties
        /// recompute from them on each read, so changing the placement never requires recomputing
        /// them.
        /// </summary>
        public Vector3D<float> CenterOfMassNonProjected { get; private set; }
        public Vector3D<float> CenterOfMass
        {
             // Transform also applies row 4 of the matrix, the translation, so the result is in
             // the same placed space the model is drawn in.
             get { return Vector3D.Transform(CenterOfMassNonProjected, _modelProjection); }
        }

        public Vector3D<float> MinBoundsNonProjected { get; private set; }
        public Vector3D<float> MinBounds
        {
            get { return Vector3D.Transform(MinBoundsNonProjected, _modelProjection); }
        }


        public Vector3D<float> MaxBoundsNonProjected { get; private set; }
        public Vector3D<float> MaxBounds
        {
            get { return Vector3D.Transform(MaxBoundsNonProjected, _modelProjection); }
        }
        
        public bool UpdateRenderer { get; set; }
        public bool CancelProcessing { get;  set; }

        /// <summary>
        /// Identity until a projection is set, so the projected bounds equal the local ones by
        /// default.
        /// </summary>
        private Matrix4X4<float> _modelProjection = Matrix4X4<float>.Identity;
        public Matrix4X4<float> ModelProjection => _modelProjection;

        private GL _gl;
        public RenderModel(GL gL)
        {
            _gl = gL;
        }

        /// <summary>
        /// The converted matrix carries its translation in column 4; transposing moves it to row 4,
        /// where Vector3D.Transform and the shader upload in RenderMaterial read it.
        /// </summary>
        public void SetModelProjection(MatrixAffine4x4f matrix)
        {
            _modelProjection = GLMTypeConversions.ToMatrix4(matrix);
            _modelProjection = Matrix4X4.Transpose(_modelProjection);
        }


        /// <summary>
        /// Rotation is blended by spherical interpolation of quaternions built from the upper 3x3
        /// of each transposed matrix, and translation by linear interpolation; blend 0 gives the
        /// from-rotation and 1 the to-rotation, and the result holds only rotation and translation.
        /// </summary>
        public void SetInterpolatedModelProjection(MatrixAffine4x4f fromMatrix, MatrixAffine4x4f toMatrix, float blend)
        {
            Matrix4X4<float> fromMat = GLMTypeConversions.ToMatrix4(fromMatrix);
            Matrix4X4<float> toMat = GLMTypeConversions.ToMatrix4(toMatrix);
            Matrix3X3<float> fromRot = new Matrix3X3<float>(Matrix4X4.Transpose(fromMat));
            Matrix3X3<float> toRot = new Matrix3X3<float>(Matrix4X4.Transpose(toMat));
            Quaternion<float> fromRotQuat = Quaternion<float>.CreateFromRotationMatrix(fromRot);
            Quaternion<float> toRotQuat = Quaternion<float>.CreateFromRotationMatrix(toRot);
            Vector3D<float> axis;
            float angle;
            GLMTypeConversions.ToAxisAngle(Quaternion<float>.Slerp(fromRotQuat, toRotQuat, blend), out axis, out angle);
            Matrix4X4<float> rot = Matrix4X4.CreateFromAxisAngle(axis, angle);


            // The translation is taken from Column4 of the untransposed matrices and placed in
            // Row4, the same row layout SetModelProjection produces by transposing.
            Vector4D<float> trans = Vector4D.Lerp(fromMat.Column4, toMat.Column4, blend);
            // Row4 takes the interpolated column 4, whose W component stays 1 when both inputs
            // have W equal to 1.
            rot.Row4 = trans;
            _modelProjection = rot;
        }

        public void SetupSTLModel(GL gl, byte[] data, IShaderInfo shaderInfo)
        {
            Material = ModelLoader.SetupSTLModel(gl, this, data, shaderInfo);
            Material.InitialOpacity = shaderInfo.Opacity;
            ModelType = ModelType.Preparation; // For now all STL models we will seem as preparations
        }

        public void SetupRenderModel(DentalModel dentalModel)
        {
            ModelType = dentalModel.ModelType;
            var renderInfo = dentalModel.ShaderInfo;
            var model = dentalModel.FacetModel;
            SetupMainModel(model, renderInfo);
            // Bounds here come from every vertex in the facet model's list.
            CalculateMinMaxBounds(model.Verts);
        }

        private void SetupMainModel(FacetModel model, IShaderInfo shaderInfo)
        {
            // For Textured Models
            if (model.HasTexture)
            {
                Material = ModelLoader.SetupDCMTextured(_gl, model, shaderInfo);
                Material.InitialOpacity = shaderInfo.Opacity;
            }
            else // For non texured facet models (including ShellModels from STL)
            {
                Material = ModelLoader.SetupDCMNonTextured(_gl, model, shaderInfo);
                Material.InitialOpacity = shaderInfo.Opacity;
            }
        }

        #region Public Methods 

        /// <summary>
        /// This function just calculates the local bounding volume
        /// </summary>
        public void CalculateMinMaxBounds(List<Vector3f> vertices)
        {
            // The center is the plain average of the vertices, not weighted by area: for (0,0,0),
            // (2,0,0) and (0,4,0) it is (0.667, 1.333, 0), with min (0,0,0) and max (2,4,0).
            var accum = new Vector3D<float>(0.0f, 0.0f, 0.0f);
            var minBound = new Vector3D<float>(float.MaxValue, float.MaxValue, float.MaxValue);
            var maxBound = new Vector3D<float>(float.MinValue, float.MinValue, float.MinValue);

            var numVerts = vertices.Count;
            for (int i = 0; i < numVerts; i++)
            {
                accum.X += vertices[i].X;
                accum.Y += vertices[i].Y;
                accum.Z += vertices[i].Z;

                minBound.X = vertices[i].X < minBound.X ? vertices[i].X : minBound.X;
                minBound.Y = vertices[i].Y < minBound.Y ? vertices[i].Y : minBound.Y;
                minBound.Z = vertices[i].Z < minBound.Z ? vertices[i].Z : minBound.Z;

                maxBound.X = vertices[i].X > maxBound.X ? vertices[i].X : maxBound.X;
                maxBound.Y = vertices[i].Y > maxBound.Y ? vertices[i].Y : maxBound.Y;
                maxBound.Z = vertices[i].Z > maxBound.Z ? vertices[i].Z : maxBound.Z;
            }
            // An empty list divides 0 by 0, so the center becomes NaN and the bounds stay at
            // float.MaxValue and float.MinValue.
            accum.X = accum.X / numVerts;
            accum.Y = accum.Y / numVerts;
            accum.Z = accum.Z / numVerts;

            MinBoundsNonProjected = minBound;
            MaxBoundsNonProjected = maxBound;
            CenterOfMassNonProjected = accum;
        }


        public void Render(CameraController camera, bool onlyOpaqueModels)
        {
            // A model flagged with CancelProcessing is skipped in both passes.
            if (CancelProcessing)
                return;
            RenderMaterial(Material, camera, onlyOpaqueModels, _modelProjection);
        }

        #endregion Public Methods 

        #region Internal Methods

        private unsafe void RenderMaterial(Material material, CameraController camera, bool onlyOpaqueModels, Matrix4X4 <float> modelProjection)
        {
            // The opaque pass draws materials with opacity above 0.999, and the translucent pass
            // draws those strictly between 0.01 and 0.999, so an opacity of 0.01 or less is drawn
            // in neither pass.
            if ((onlyOpaqueModels && material.Opacity > 0.999) || (!onlyOpaqueModels && material.Opacity > 0.01 && material.Opacity < 0.999))
            {
                

                material.ActivateMaterial(camera, modelProjection);
                // The stride is 32 bytes for textured vertices and 24 bytes for position and
                // normal only, matching how ModelLoader packed the buffer.
                var stride = (uint)(material.HasModelTexture ? sizeof(float) * ModelLoader.FLOATS_PER_TEXTURED_VERTEX : sizeof(float) * ModelLoader.FLOATS_PER_VERTEX_AND_NORMAL);
                _gl.BindBuffer(GLEnum.ArrayBuffer, material.OpenGLModelObjects.VertexBuffer);               
                _gl.EnableVertexAttribArray(0);               
                _gl.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, stride, null); 

                _gl.EnableVertexAttribArray(1);               
                // The normal starts 12 bytes in, after three position floats; texture coordinates,
                // where present, start at byte 24.
                _gl.VertexAttribPointer(1, 3, VertexAttribPointerType.Float, false, stride, (void*)12); 

                if (material.HasModelTexture)
                {
                    _gl.EnableVertexAttribArray(2);                 
                    _gl.VertexAttribPointer(2, 2, VertexAttribPointerType.Float, false, stride, (void*)24); 
                }
                _gl.BindBuffer(GLEnum.ElementArrayBuffer, material.OpenGLModelObjects.VertexIndexBuffer);
                // Indices are read as unsigned ints from offset 0 of the bound element buffer.
                _gl.DrawElements(PrimitiveType.Triangles, (uint) material.OpenGLModelObjects.NumberOfElements, DrawElementsType.UnsignedInt, (void*)0);
                _gl.BindBuffer(GLEnum.ArrayBuffer, 0);
                _gl.BindBuffer(GLEnum.ElementArrayBuffer, 0);
            }
        }
        #endregion Internal Methods

        public void Dispose()
        {
            // Material.Dealloc runs first, then the vertex and index buffers are deleted, and
            // Flush submits the deletions to GL.
            DisposeMaterial(Material);
            _gl.Flush();
            System.GC.Collect();
        }

        private void DisposeMaterial(Material material)
        {
            material.Dealloc();
            var modelObjects = material.OpenGLModelObjects;
            var vertexbuffer = modelObjects.VertexBuffer;
            var indexbuffer = modelObjects.VertexIndexBuffer;
            // The ids are copied to locals because DeleteBuffers takes them by ref.
            _gl.DeleteBuffers(1, ref vertexbuffer);
            _gl.DeleteBuffers(1, ref indexbuffer);
           
        }
    }
}
