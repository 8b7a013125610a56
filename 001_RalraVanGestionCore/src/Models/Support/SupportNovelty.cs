/*
 * Support novelty record, mapped from JSON fields with Spanish names through JsonProperty
 * attributes. NumberLetter is computed from Letter and NoveltyId. The copy constructor lets
 * derived types such as SupportPending start from an existing novelty.
 */
using Newtonsoft.Json;
using RalraVan.Gestion.Core.Models;
using System;

namespace RalraVan.Gestion.Core.Models.Support
{
    public class SupportNovelty : BaseEntityModel
    {
        [JsonProperty("IdTipoNovedad")]
        public string NoveltyTypeId { get; set; }

        [JsonProperty("Letra")]
        public string Letter { get; set; }

        [JsonProperty("CentroEmisor")]
        public int IssuingCenter { get; set; }

        [JsonProperty("IdNovedad")]
        public string NoveltyId { get; set; }

        [JsonProperty("FechaNovedad")]
        public DateTime NoveltyDate { get; set; }

        [JsonProperty("Descripcion")]
        public string Description { get; set; }

        [JsonProperty("IdCategoriaNovedad")]
        public int NoveltyCategoryId { get; set; }

        [JsonProperty("NombreCategoriaNovedad")]
        public string NoveltyCategoryName { get; set; }

        [JsonProperty("IdEstadoNovedad")]
        public int NoveltyStateId { get; set; }

        [JsonProperty("NombreEstadoNovedad")]
        public string NoveltyStateName { get; set; }

        [JsonProperty("Comentarios")]
        public string Remarks { get; set; }

        [JsonProperty("Interlocutor")]
        public string Interlocutor { get; set; }

        [JsonProperty("LetraNumero")]
        public string NumberLetter
        {
            get { return $"{Letter} {NoveltyId}"; }
        }

        /// <summary>
        /// Declared explicitly because adding the copy constructor removes the implicit
        /// parameterless one. Serializers and sqlite-net create instances through it.
        /// </summary>
        public SupportNovelty() { }

        /// <summary>
        /// Copies each settable property by assignment; Id is the only BaseEntityModel member
        /// copied. NumberLetter needs no copying because it follows from Letter and NoveltyId.
        /// </summary>
        public SupportNovelty(SupportNovelty novelty)
        {
            Id = novelty.Id;
            NoveltyTypeId = novelty.NoveltyTypeId;
            Letter = novelty.Letter;
            IssuingCenter = novelty.IssuingCenter;
            NoveltyId = novelty.NoveltyId;
            NoveltyDate = novelty.NoveltyDate;
            Description = novelty.Description;
            NoveltyCategoryId = novelty.NoveltyCategoryId;
            NoveltyCategoryName = novelty.NoveltyCategoryName;
            NoveltyStateId = novelty.NoveltyStateId;
            NoveltyStateName = novelty.NoveltyStateName;
            Remarks = novelty.Remarks;
            Interlocutor = novelty.Interlocutor;
        }
    }
}
