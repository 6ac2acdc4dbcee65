// Stand-in for the Apewer library (no registry serves it), written from the project's calls:
// the record base class and the record interfaces.
namespace Apewer.Source
{

    /// <summary>A record with a primary key text.</summary>
    public interface IRecordPrimaryKey
    {
        /// <summary>Primary key.</summary>
        string Key { get; set; }

        /// <summary>Gives the record a new key.</summary>
        void ResetKey();
    }

    /// <summary>A record with a key and a flag (1 = in use).</summary>
    public interface IRecord : IRecordPrimaryKey
    {
        /// <summary>Record flag.</summary>
        long Flag { get; set; }
    }

    /// <summary>A record whose Created and Updated columns hold stamps (milliseconds).</summary>
    public interface IRecordStamp
    {
        long Created { get; set; }
        long Updated { get; set; }
        long GenerateStamp();
    }

    /// <summary>A record whose Created and Updated columns hold moment texts.</summary>
    public interface IRecordMoment
    {
        string Created { get; set; }
        string Updated { get; set; }
        string GenerateMoment();
    }

    /// <summary>Base of the records: Key (column _key) and Flag (column _flag).</summary>
    public abstract class Record : IRecord
    {

        /// <summary>A new record has a new key (callers insert records, also through SqlSugar, without setting one).</summary>
        protected Record()
        {
            ResetKey();
        }

        /// <summary>Primary key, stored in the column _key unless the property is mapped otherwise.</summary>
        public virtual string Key { get; set; }

        /// <summary>Record flag, stored in the column _flag unless the property is mapped otherwise.</summary>
        public virtual long Flag { get; set; }

        /// <summary>Gives the record a new key.</summary>
        public virtual void ResetKey()
        {
            Key = TextUtility.Key();
        }

        /// <summary>True for a record that is not null.</summary>
        public static implicit operator bool(Record record) => !ReferenceEquals(record, null);

    }

}
