/*
 * Sets up AutoMapper rules that turn defect import requests into DefectFragmentImport entities
 * with summed defect counts, and turn dicing models into DicingInfoInput and then into
 * DicingInfoResposne with reformatted dates. The constructor only declares the rules; they run
 * when objects of these types are mapped.
 */
using System;
using AutoMapper;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Configurations
{
    /// <summary>
    /// 对象映射配置文件
    /// </summary>
    public class AutoMapConfig : Profile
    {
        public AutoMapConfig()
        {
            // Id is ignored, so the mapped entity keeps its existing or default Id.
            CreateMap<DefectFragmentImportRequestModel, DefectFragmentImport>()
                .ForMember(dest => dest.Id, opt => { opt.Ignore(); })
                .ForMember(dest => dest.WeldBefore,
                    opt => { opt.MapFrom(src => src.PurchaseDefect + src.MachineDefect + src.ArtificialDefect); })
                .ForMember(dest => dest.WeldAfter,
                    opt => { opt.MapFrom(src => src.BunchBackDefect + src.LaminateDefect); })
                .ForMember(dest => dest.TotalDefect, opt =>
                {
                    // TotalDefect repeats all five addends, so it always equals WeldBefore plus
                    // WeldAfter: counts 2, 3, 1, 4 and 5 give WeldBefore 6, WeldAfter 9 and
                    // TotalDefect 15.
                    opt.MapFrom(src => src.PurchaseDefect + src.MachineDefect + src.ArtificialDefect +
                                       src.BunchBackDefect + src.LaminateDefect);
                }).ForMember(dest => dest.LineCode, opt =>
                {
                    //线体编号从工序获取
                    opt.Ignore();
                });


            // DateTime.Parse throws during mapping on non-date text; Flag is always 1, and Created
            // and Updated keep the destination's values.
            CreateMap<DicingInfoModel, DicingInfoInput>()
                .ForMember(dest => dest.input_date, opt => { opt.MapFrom(src => DateTime.Parse(src.input_date).Stamp()); })
                .ForMember(dest => dest.Flag, opt => { opt.MapFrom(src => 1L); })
                .ForMember(dest => dest.Created, opt => { opt.Ignore(); })
                .ForMember(dest => dest.Updated, opt => { opt.Ignore(); });


            // Edits follow the same rules as new dicing records.
            CreateMap<DicingEditModel, DicingInfoInput>()
                .ForMember(dest => dest.input_date, opt => { opt.MapFrom(src => DateTime.Parse(src.input_date).Stamp()); })
                .ForMember(dest => dest.Flag, opt => { opt.MapFrom(src => 1L); }).ForMember(dest => dest.Created,
                    opt => { opt.Ignore(); }).ForMember(dest => dest.Updated, opt => { opt.Ignore(); });


            CreateMap<DicingInfoInput, DicingInfoResposne>()
                .ForMember(dest => dest.input_date, opt =>
                {
                    // input_date is formatted with the year, month and day flags off, while
                    // Created and Updated below have them on.
                    opt.MapFrom(src => src.input_date.DateTime(isUTC: false).Lucid(lucid: true, withYear: false,
                        withMonth: false, withDay: false));
                }).ForMember(dest => dest.created_lucid, opt =>
                {
                    opt.MapFrom(src => src.Created.DateTime(isUTC: false).Lucid(lucid: true, withYear: true,
                        withMonth: true, withDay: true));
                }).ForMember(dest => dest.updated_lucid, opt =>
                {
                    opt.MapFrom(src => src.Updated.DateTime(isUTC: false).Lucid(lucid: true, withYear: true,
                        withMonth: true, withDay: true));
                }).ForMember(dest => dest.key, opt => { opt.MapFrom(src => src.Key); });
        }
    }
}
