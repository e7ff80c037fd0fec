/*
 * Loads the 3D models of a case from its stored resource files and can add one extra model built
 * from margin lines. Each ModelInfo whose file exists is read through IDcmHandler into a
 * FacetModel and wrapped in a DentalModel. Progress is reported after each load, and cancellation
 * is checked between models. A resource that fails to load is deleted from the case before the
 * error propagates. After loading, margin-line splines gathered from the models can be turned into
 * one spline model.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.DataStructures.ThreeD;
using LanlaZa.Mobile.DcmHandler;
using System;
using System.Xml.Schema;

namespace LanlaZa.Mobile.Managers.Handlers
{
    public class DcmLoader
    {
        private readonly IDcmHandler _dcmHandler;

        public DcmLoader(IDcmHandler dcmHandler)
        {
            _dcmHandler = dcmHandler;
        }

        /// <summary>
        /// Returns the models that loaded; missing resources and files that raised
        /// XmlSchemaException are left out. Progress is the loaded count over all infos, missing
        /// ones included. Example: with 4 infos and one file missing, the reports are 0.25, 0.5 and
        /// 0.75.
        /// </summary>
        public async Task<HashSet<DentalModel>> LoadFacetModelsFromDisk(
            IEnumerable<ModelInfo> modelInfo, string caseId, bool showMarginLines, Action<float> progressBlock,
            CancellationToken cancellationToken)
        {
            var dentalModels = new HashSet<DentalModel>();
            int modelsLoadedCount = 0;
            int modelsCount = modelInfo.Count();
            foreach(ModelInfo info in modelInfo)
            {
                if(CaseManager.Instance.ResourceExists(info.ModelResource.Filename, caseId))
                {
                    try
                    {
                        FacetModel facetModel = await CreateFacetModel(info.ModelResource, caseId, cancellationToken);
                        var dentalModel = new DentalModel(
                            info.ModelId, facetModel, info.ModelAffiliation, info.ShaderInfo, info.ModelType,
                            info.ModelTransformationStates);
                        dentalModels.Add(dentalModel);

                        modelsLoadedCount++;
                        float progress = (float) modelsLoadedCount / modelsCount;
                        // Once cancellation is requested, no more progress is reported, and the
                        // check after the try then throws OperationCanceledException.
                        if(!cancellationToken.IsCancellationRequested)
                        {
                            progressBlock(progress);
                        }
                    }
                    catch(XmlSchemaException)
                    {
                        // This will at least prevent the app from crashing but the model wont be shown
                        continue;
                    }
                }

                // Checked after each model, so a cancel takes effect between loads and not during
                // one. The continue in the catch skips this check for that model.
                cancellationToken.ThrowIfCancellationRequested();
            }

            if(showMarginLines)
            {
                AppendDentalModelsWithMarginLines(dentalModels);
            }

            return dentalModels;
        }

        /// <summary>
        /// Element preparation lines take precedence: if any non-jaw model has one, only those are
        /// shown. Jaw lines are used only when no element lines exist, and at most one model is
        /// added.
        /// </summary>
        internal void AppendDentalModelsWithMarginLines(HashSet<DentalModel> dentalModels)
        {
            var jawMarginLines = new HashSet<Spline>();
            var prepMarginLines = new HashSet<Spline>();
            foreach(DentalModel dentalModel in dentalModels)
            {
                prepMarginLines.UnionWith(ElementMarginLines(dentalModel));
                jawMarginLines.UnionWith(JawMarginLines(dentalModel));
            }


            if(!jawMarginLines.Any() && !prepMarginLines.Any())
            {
                return;
            }

            if(prepMarginLines.Any())
            {
                dentalModels.Add(CreateDentalModelFromMarginLines(prepMarginLines));
            }
            else if(jawMarginLines.Any())
            {
                dentalModels.Add(CreateDentalModelFromMarginLines(jawMarginLines));
            }
        }

        private DentalModel CreateDentalModelFromMarginLines(HashSet<Spline> splines)
        {
            // All chosen splines become one facet model, drawn with constant shading under the
            // fixed id below, as a reference model with no transformation states.
            FacetModel facetModel = SplineModel.CreateOrUpdateSplinesFacetModel(splines);
            var renderInfo = new RenderInfo(MaterialShaderType.ConstantShade, 1f);
            // ID of splines  - Fixed
            const string id = "margin_line";
            return new DentalModel(id, facetModel, ModelAffiliation.Reference, renderInfo, ModelType.MarginLine, null);
        }

        private HashSet<Spline> JawMarginLines(DentalModel dentalModel)
        {
            ModelType modelType = dentalModel.ModelType;
            FacetModel facetModel = dentalModel.FacetModel;
            var marginLines = new HashSet<Spline>();

            if(modelType == ModelType.Jaw)
            {
                foreach(Spline spline in facetModel.Splines)
                {
                    string splineName = spline.Name.ToLower();
                    // && binds before ||, so a jaw spline qualifies if its name contains
                    // "marginline_" and Misc is 1, or if its name contains "preplinecrv" whatever
                    // Misc is. Names are compared lower-cased.
                    if(splineName.Contains("marginline_") && spline.Misc == 1 || splineName.Contains("preplinecrv"))
                    {
                        marginLines.Add(spline);
                    }
                }
            }

            return marginLines;
        }

        private HashSet<Spline> ElementMarginLines(DentalModel dentalModel)
        {
            ModelType modelType = dentalModel.ModelType;
            FacetModel facetModel = dentalModel.FacetModel;
            var marginLines = new HashSet<Spline>();

            if(modelType != ModelType.Jaw)
            {
                foreach(Spline spline in facetModel.Splines)
                {
                    // Unlike jaw splines, element splines must be named exactly "preplinecrv",
                    // ignoring case.
                    if(spline.Name.ToLower().Equals("preplinecrv"))
                    {
                        marginLines.Add(spline);
                    }
                }
            }

            return marginLines;
        }

        private async Task<FacetModel> CreateFacetModel(ModelResource res, string caseId, CancellationToken cancellationToken)
        {
            // Starts empty and is filled by LoadModelFromStream.
            var model = new FacetModel(0, 0);
            try
            {
                using(FileStream stream = CaseManager.Instance.Resource(res.Filename, caseId))
                {
                    try
                    {
                        await _dcmHandler.LoadModelFromStream(model, stream);
                    }
                    catch(TextureLoadingException e)
                    {
                        // A texture failure is logged and the model is still returned, so its
                        // geometry can be shown without the texture.
                        Console.WriteLine("Texture loading failed: " + e.Message);
                    }

                    return model;
                }
            }
            catch
            {
                // Any other failure, including opening the file, deletes the case's copy of the
                // resource and then rethrows. An XmlSchemaException reaches the caller's catch,
                // and that model is skipped.
                CaseManager.Instance.DeleteResource(res.Filename, caseId);
                throw;
            }
        }
    }
}
