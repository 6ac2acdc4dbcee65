/*
 * Defines AutoMapper mappings between request or view models and the L8 entities. Members not
 * named here are matched by name under AutoMapper's conventions. The rules below only override
 * members that are computed, constant or left unset.
 */
using AutoMapper;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Configurations
{
    public class AutoMapConfig : Profile
    {
        public AutoMapConfig()
        {
            // WeldBefore adds the purchase, machine and artificial defects, and WeldAfter adds the
            // bunch-back and laminate defects. TotalDefect adds all five, so it always equals
            // WeldBefore plus WeldAfter: inputs 2, 3, 1, 4 and 0 give 6, 4 and 10. Id and LineCode
            // are left unset.
            CreateMap<DefectFragmentImportRequestModel, DefectFragmentImport>()
                .ForMember(dest => dest.Id, src => src.Ignore())
                .ForMember(dest => dest.WeldBefore, src => src.MapFrom(src => src.PurchaseDefect + src.MachineDefect + src.ArtificialDefect))
                .ForMember(dest => dest.WeldAfter, src => src.MapFrom(src => src.BunchBackDefect + src.LaminateDefect))
                .ForMember(dest => dest.TotalDefect, src => src.MapFrom(src => src.PurchaseDefect + src.MachineDefect + src.ArtificialDefect + src.BunchBackDefect + src.LaminateDefect))
                .ForMember(dest => dest.LineCode, src => src.Ignore());

            // Both dicing input maps take input_date as the stamp of the model's date and fix Flag to 1L.
            // Created and Updated are left for the caller to fill.
            CreateMap<DicingInfoModel, DicingInfoInput>()
                .ForMember(dest => dest.input_date, src => src.MapFrom(src => System.DateTime.Parse(src.input_date).Stamp()))
                .ForMember(dest => dest.Flag, src => src.MapFrom(src => 1L))
                .ForMember(dest => dest.Created, src => src.Ignore())
                .ForMember(dest => dest.Updated, src => src.Ignore());

            // DateTime.Parse throws if input_date is null or not a parseable date, so a bad date
            // makes the mapping call fail.
            CreateMap<DicingEditModel, DicingInfoInput>()
                .ForMember(dest => dest.input_date, src => src.MapFrom(src => System.DateTime.Parse(src.input_date).Stamp()))
                .ForMember(dest => dest.Flag, src => src.MapFrom(src => 1L))
                .ForMember(dest => dest.Created, src => src.Ignore())
                .ForMember(dest => dest.Updated, src => src.Ignore());

            // key is copied from Key. input_date and the two lucid fields are skipped, so they
            // keep the destination's existing values.
            CreateMap<DicingInfoInput, DicingInfoResposne>()
                .ForMember(dest => dest.input_date, src => src.Ignore())
                .ForMember(dest => dest.created_lucid, src => src.Ignore())
                .ForMember(dest => dest.updated_lucid, src => src.Ignore())
                .ForMember(dest => dest.key, src => src.MapFrom(src => src.Key));
        }
    }
}
