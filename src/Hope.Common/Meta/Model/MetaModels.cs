/*
 * Row types for the meta tables. Each class that derives from MetaTable of itself is read from
 * Meta/<type name>.json the first time its ItemList is used. SkillObject has no table of its own
 * here.
 */
namespace Hope.Common.Meta.Model
{
    public class PropObject : MetaTable<PropObject>
    {
        public int Id;
        public string Name;
        public string Desc;
        public string Icon;
    }

    public class ModelObject : MetaTable<ModelObject>
    {
        public short Id;
        public string Name;
    }

    public class CityObject : MetaTable<CityObject>
    {
        public short Id;
        public string Name;
        public string AwardContent;
    }

    public class AnimalObject : MetaTable<AnimalObject>
    {
        public short Id;
        /// <summary>
        /// Read as a whole nested object from the animal row's JSON, not looked up in
        /// ModelObject.ItemList by id.
        /// </summary>
        public ModelObject PrefabModel;
    }

    public class SkillObject
    {
        public short Id;
        public string Name;
    }

    public class CharacterObject : MetaTable<CharacterObject>
    {
        public int Id;
        public SkillObject Skill2;
    }
}
