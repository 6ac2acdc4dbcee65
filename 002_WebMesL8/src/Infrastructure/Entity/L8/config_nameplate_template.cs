/*
 * Maps the config_nameplate_template table, preset nameplate templates whose electrical and
 * mechanical ratings are all held as text. Each rating column is named explicitly through Apewer's
 * Column attribute as VarChar of length 191, so values keep whatever units or formatting were
 * entered, and any numeric use needs parsing by the caller. The STC group and the BNPI group
 * repeat the same five ratings, and bsi_isc adds one more short-circuit current value.
 */
using System;
using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("config_nameplate_template", "mes_main", AllProperties = true)]
    [SugarTable("config_nameplate_template", "mes_main")]
    [Caption("铭牌模板预置（Contoso）", null, null)]
    public class config_nameplate_template
    {

        /// <summary>
        /// aiid is declared as an auto-incrementing key for both libraries: PrimaryKey and
        /// Incremental for Apewer, IsPrimaryKey and IsIdentity for SqlSugar. As a long it can go
        /// past the int range used by several sibling tables.
        /// </summary>
        [PrimaryKey, Incremental]
        [Caption("ID", null, null)]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public long aiid { get; set; }

        /// <summary>
        /// system_number also appears in config_nameplate_template_code, which pairs the same
        /// column name with a description.
        /// </summary>
        [Caption("系统编号", null, null)]
        [Column("system_number", ColumnType.VarChar, 191)]
        public string system_number { get; set; }

        [Caption("描述", null, null)]
        [Column("description", ColumnType.VarChar, 191)]
        public string description { get; set; }

        [Caption("板型", null, null)]
        [Column("model", ColumnType.VarChar, 191)]
        public string model { get; set; }

        [Caption("STC Pmax", null, null)]
        [Column("stc_pmax", ColumnType.VarChar, 191)]
        public string stc_pmax { get; set; }

        /// <summary>
        /// The caption reads VPM while the property and column are stc_vmp; code that maps by name
        /// must use stc_vmp.
        /// </summary>
        [Caption("STC VPM", null, null)]
        [Column("stc_vmp", ColumnType.VarChar, 191)]
        public string stc_vmp { get; set; }

        [Caption("STC IMP", null, null)]
        [Column("stc_imp", ColumnType.VarChar, 191)]
        public string stc_imp { get; set; }

        [Caption("STC VOC", null, null)]
        [Column("stc_voc", ColumnType.VarChar, 191)]
        public string stc_voc { get; set; }

        [Caption("STC ISC", null, null)]
        [Column("stc_isc", ColumnType.VarChar, 191)]
        public string stc_isc { get; set; }

        [Caption("Bifaciality", null, null)]
        [Column("bifaciality", ColumnType.VarChar, 191)]
        public string bifaciality { get; set; }

        [Caption("BNPI Pmax", null, null)]
        [Column("bnpi_pmax", ColumnType.VarChar, 191)]
        public string bnpi_pmax { get; set; }

        [Caption("BNPI VPM", null, null)]
        [Column("bnpi_vmp", ColumnType.VarChar, 191)]
        public string bnpi_vmp { get; set; }

        [Caption("BNPI IPM", null, null)]
        [Column("bnpi_imp", ColumnType.VarChar, 191)]
        public string bnpi_imp { get; set; }

        [Caption("BNPI VOC", null, null)]
        [Column("bnpi_voc", ColumnType.VarChar, 191)]
        public string bnpi_voc { get; set; }

        [Caption("BNPI ISC", null, null)]
        [Column("bnpi_isc", ColumnType.VarChar, 191)]
        public string bnpi_isc { get; set; }

        [Caption("BSI ISC", null, null)]
        [Column("bsi_isc", ColumnType.VarChar, 191)]
        public string bsi_isc { get; set; }

        /// <summary>
        /// The column name keeps the upper-case T of module_T98_max, matching the property exactly.
        /// </summary>
        [Caption("T98 Max", null, null)]
        [Column("module_T98_max", ColumnType.VarChar, 191)]
        public string module_T98_max { get; set; }

        [Caption("Max Voltage", null, null)]
        [Column("max_system_voltage", ColumnType.VarChar, 191)]
        public string max_system_voltage { get; set; }

        [Caption("Max Series Rating", null, null)]
        [Column("max_series_rating", ColumnType.VarChar, 191)]
        public string max_series_rating { get; set; }

        [Caption("Power Sorting", null, null)]
        [Column("power_sorting", ColumnType.VarChar, 191)]
        public string power_sorting { get; set; }

        [Caption("Weight", null, null)]
        [Column("weight", ColumnType.VarChar, 191)]
        public string weight { get; set; }

        [Caption("Dimensions", null, null)]
        [Column("dimensions", ColumnType.VarChar, 191)]
        public string dimensions { get; set; }

        [Caption("Connector Company", null, null)]
        [Column("connector_company", ColumnType.VarChar, 191)]
        public string connector_company { get; set; }

        [Caption("Connector Model", null, null)]
        [Column("connector_model", ColumnType.VarChar, 191)]
        public string connector_model { get; set; }

        [Caption("创建时间", null, null)]
        [Column("createTime", ColumnType.VarChar, 191)]
        public DateTime createTime { get; set; }

        [Caption("操作人", null, null)]
        [Column("creator", ColumnType.VarChar, 191)]
        public string creator { get; set; }

    }
}
