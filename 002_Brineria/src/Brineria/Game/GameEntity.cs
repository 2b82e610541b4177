/*
 * Identifies any game object by a pair of numbers, a type code and an ID, and resolves that pair
 * to the loaded definition through GameData.GetEntity. The static constructor fills in the shared
 * XP, Money and other generic values and registers type names and .NET types in two lookup tables.
 * Those tables drive TryCreate (object to pair), the As<T>(out T) lookup (pair to object) and the
 * type names in ToString. Equality, hashing and the == operators compare type and ID only. Special
 * type codes mark special values: UNDEFINED for the default struct, VOID for empty, and INDEX,
 * whose ID carries a plain index.
 */
using BRARIMEX;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BRARIMEX.IO;
using Brineria.Game.Jobs;
using Brineria.Game.Config;

namespace Brineria.Game {
    [Serializable]
    public struct GameEntity : IEquatable<GameEntity> {
        /// <summary>
        /// Type codes stored in the type field. UNDEFINED is 0, so default(GameEntity) is
        /// undefined. VOID (int.MinValue) and INDEX (-1) are negative, which keeps them out of the
        /// type assertion in As&lt;T&gt;.
        /// </summary>
        public const int CONSTRUCTION = 1,
                         CREATURE = 2,
                         QUEST = 3,
                         JOB = 4,
                         ITEM = 5,
                         TERRITORY = 6,
                         PLAYER = 7,
                         DECOR = 8,
                         MATERIAL = 9,
                         TOOL = 10,
                         CITY = 11,
                         PET = 12,
                         COLLECTION = 13,
                         ACHIEVEMENT = 14,
                         BUFF = 15,
                         DISCOUNT = 16,
                         GENERIC = 255,
                         UNDEFINED = 0,
                         VOID = int.MinValue,
                         INDEX = -1;

        /// <summary>
        /// MONEY_ID through PET_BUFF_LEVEL_ID are paired with the GENERIC type in the static
        /// constructor.
        /// </summary>
        public const int WOOD_ID = 10001;
        public const int ORE_ID = 10002;
        public const int OIL_ID = 10003;
        public const int CORN_ID = 10004;
        public const int MONEY_ID = 1001;
        public const int COINS_ID = 1002;
        public const int XP_ID = 1003;
        public const int HOOK_ID = 1004;
        public const int RESOURCES_ID = 1005;
        public const int PRODUCTS_ID = 1006;
        public const int REPUTATION_ID = 1007;
        public const int KAKAMORA_REPUTATION_ID = 1008;
        public const int PET_BUFF_LEVEL_ID = 1009;

        public static readonly GameEntity XP;
        public static readonly GameEntity Money;
        public static readonly GameEntity Coins;
        public static readonly GameEntity Hook;
        public static readonly GameEntity Resource;
        public static readonly GameEntity Product;
        public static readonly GameEntity Reputation;
        public static readonly GameEntity KakamoraReputation;
        public static readonly GameEntity PetBuffLevel;
        /// <summary>
        /// Maps a type code to its name; filled by SubmitType and read by GetTypeName.
        /// </summary>
        public static readonly Dictionary<int, NameKey32> Types = new Dictionary<int, NameKey32>( Int32Comparer.Default );
        /// <summary>
        /// Maps a system type to a type code for TryCreate and As&lt;T&gt;(out T); its comparer
        /// treats a type as matching a key when the type is assignable to that key.
        /// </summary>
        public static readonly Dictionary<Type, int> SystemTypes = new Dictionary<Type, int>( TypeEquality.Default );

        /// <summary>
        /// Static field initializers run before the static constructor body, so these two values
        /// and both dictionaries exist when InitializeTypes runs.
        /// </summary>
        public static readonly GameEntity Undefined = new GameEntity( UNDEFINED, 0 );
        public static readonly GameEntity Void = new GameEntity( VOID, 0 );

        /// <summary>
        /// The fields are public and mutable; a GameEntity used as a dictionary key must not be
        /// changed, since its hash comes from these two values.
        /// </summary>
        public int type;
        public int ID;

        public GameEntity( int entityType, int entityID ) {
            this.type = entityType;
            this.ID = entityID;
        }

        static GameEntity() {
            XP = GameEntity.Generic( XP_ID );
            Money = GameEntity.Generic( MONEY_ID );
            Coins = GameEntity.Generic( COINS_ID );
            Hook = GameEntity.Generic( HOOK_ID );
            Resource = GameEntity.Generic( RESOURCES_ID );
            Product = GameEntity.Generic( PRODUCTS_ID );
            Reputation = GameEntity.Generic( REPUTATION_ID );
            KakamoraReputation = GameEntity.Generic( KAKAMORA_REPUTATION_ID );
            PetBuffLevel = GameEntity.Generic( PET_BUFF_LEVEL_ID );
            InitializeTypes();
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated type ID or system type, so each code can be
        /// submitted only once. Passing no system type registers only the name, so that code cannot
        /// be reached from TryCreate or As&lt;T&gt;(out T).
        /// </summary>
        public static void SubmitType( int typeID, string typeName, System.Type systemType = null ) {
            Types.Add( typeID, new NameKey32( typeName, typeID ) );
            if( systemType != null )
                SystemTypes.Add( systemType, typeID );
        }

        /// <summary>
        /// Codes such as TOOL, CITY, PET and COLLECTION are not registered, so GetTypeName reports
        /// them as "unknown".
        /// </summary>
        static void InitializeTypes() {
            SubmitType( CONSTRUCTION, "construction", typeof(BuildingEntity) );
            SubmitType( CREATURE, "creature", null );
            SubmitType( QUEST, "quest", null );
            SubmitType( JOB, "job", typeof( JobEntity ) );
            SubmitType( ITEM, "item", typeof(ItemEntity));
            SubmitType( TERRITORY, "territory", typeof(TerritoryEntity));
            SubmitType( PLAYER, "player", typeof(Player));
            SubmitType( DECOR, "decor", typeof(DecorEntity));
            SubmitType( MATERIAL, "material", null );
            SubmitType( GENERIC, "generic", typeof(GenericEntity));
            SubmitType( VOID, "void", null );
        }

        /// <summary>
        /// A null instance counts as success and yields default, which is the undefined entity.
        /// Otherwise the instance's type must be registered and the instance must expose an ID
        /// through IHaveID; e.g. an instance registered as ITEM with ID 369 gives (ITEM, 369).
        /// </summary>
        public static bool TryCreate( object instance, out GameEntity entity ) {
            if( instance == null ) {
                entity = default(GameEntity);
                return true;
            }

            int type;
            var instanceType = instance.GetType();
            if( SystemTypes.TryGetValue( instanceType, out type ) && ResolveEntityID( instance, out int ID ) ) {
                entity = new GameEntity( type, ID );
                return true;
            } else {
                entity = default(GameEntity);
                return false;
            }
        }

        public static GameEntity Construction( int entityID ) {
            return new GameEntity( CONSTRUCTION, entityID );
        }

        public static GameEntity Creature( int entityID ) {
            return new GameEntity( CREATURE, entityID );
        }

        public static GameEntity Job( int entityID ) {
            return new GameEntity( JOB, entityID );
        }

        public static GameEntity Item( int entityID ) {
            return new GameEntity( ITEM, entityID );
        }

        public static GameEntity Territory( int entityID ) {
            return new GameEntity( TERRITORY, entityID );
        }

        public static GameEntity Decor( int entityID ) {
            return new GameEntity( DECOR, entityID );
        }

        public static GameEntity Tool( int entityID ) {
            return new GameEntity( TOOL, entityID );
        }

        public static GameEntity City( int entityID ) {
            return new GameEntity( CITY, entityID );
        }

        public static GameEntity Pet( int entityID ) {
            return new GameEntity( PET, entityID );
        }

        public static GameEntity Collection( int entityID ) {
            return new GameEntity( COLLECTION, entityID );
        }

        public static GameEntity Generic( int entityID ) {
            return new GameEntity( GENERIC, entityID );
        }

        /// <summary>
        /// In the typed accessors, the plain form asserts the type code and casts. The out form
        /// checks the code and returns false on a mismatch or a missing object.
        /// </summary>
        public BuildingEntity AsConstruction() {
            return this.As<BuildingEntity>( CONSTRUCTION );
        }
        
        public bool AsConstruction( out BuildingEntity instance ) {
            return this.As<BuildingEntity>( out instance, CONSTRUCTION );
        }

        public JobEntity AsJob() {
            return this.As<JobEntity>( JOB );
        }

        public bool AsJob( out JobEntity instance ) {
            return this.As<JobEntity>( out instance, JOB );
        }

        public ItemEntity AsItem() {
            return this.As<ItemEntity>( ITEM );
        }

        public bool AsItem( out ItemEntity instance ) {
            return this.As<ItemEntity>( out instance, ITEM );
        }

        public PetEntity AsPet() {
            return this.As<PetEntity>( PET );
        }

        public bool AsPet( out PetEntity instance ) {
            return this.As<PetEntity>( out instance, PET );
        }

        public ItemCollectionEntity AsCollection() {
            return this.As<ItemCollectionEntity>( COLLECTION );
        }

        public bool AsCollection( out ItemCollectionEntity instance ) {
            return this.As<ItemCollectionEntity>( out instance, COLLECTION );
        }

        public CreatureEntity AsCreature() {
            return this.As<CreatureEntity>( CREATURE );
        }

        public DecorEntity AsDecor() {
            return this.As<DecorEntity>( DECOR );
        }

        public ToolEntity AsTool() {
            return this.As<ToolEntity>( TOOL );
        }
        /// <summary>
        /// Looks up by both fields, so the same ID under another type code resolves to a different
        /// object.
        /// </summary>
        public object AsObject() {
            return GameData.GetEntity( type, ID );
        }

        /// <summary>
        /// assertType defaults to -1, which skips the check; after the check, a failed cast gives
        /// null rather than an exception.
        /// </summary>
        public T As<T>( int assertType = -1 ) where T : class {
            if( assertType >= 0 ) {
                AssertUtility.IsEqual( type, assertType );
            }
            return GameData.GetEntity( type, ID ) as T;
        }

        /// <summary>
        /// Returns false when the type code differs, when GetEntity finds nothing, or when the
        /// object is not a T.
        /// </summary>
        public bool As<T>( out T value, int typeID ) where T : class {
            value = type == typeID ? GameData.GetEntity( type, ID ) as T : default(T);
            return value != null;
        }

        /// <summary>
        /// Finds the type code for typeof(T) in SystemTypes and then defers to the checked
        /// overload. Void entities and types with no registered system type give false.
        /// </summary>
        public bool As<T>( out T value ) where T : class {
            if( type == Void.type ) {
                value = null;
                return false;
            } else {
                if( SystemTypes.TryGetValue( typeof(T), out int assertedTypeID ) )
                    return this.As<T>( out value, assertedTypeID );

                value = null;
                return false;
            }
        }

        /// <summary>
        /// True only for objects that implement IHaveName and have a non-empty name; an empty name
        /// is still passed out in name while the result is false.
        /// </summary>
        public bool GetName( out string name ) {
            var instance = this.AsObject();
            if( instance is IHaveName named ) {
                name = named.Name;
                return !string.IsNullOrEmpty( name );
            }
            name = null;
            return false;
        }

        public string GetName() {
            this.GetName( out string name );
            return name;
        }

        /// <summary>
        /// Falls back to "unknown" for codes missing from Types.
        /// </summary>
        public string GetTypeName() {
            string name;
            this.GetTypeName( out name );
            return name ?? "unknown";
        }

        public bool GetTypeName( out string typeName ) {
            NameKey32 name;
            if( Types.TryGetValue( type, out name ) ) {
                typeName = name.name;
                return true;
            }
            typeName = null;
            return false;
        }

        public string Localize() {
            string value;
            this.Localize( out value );
            return value;
        }

        /// <summary>
        /// Treats the entity's name as a text key and passes it to Lang.GetText.
        /// </summary>
        public bool Localize( out string name ) {
            if( this.GetName( out name ) ) {
                name = Lang.GetText( name );
                return true;
            }
            name = null;
            return false;
        }

        /// <summary>
        /// Writes 'Name':[type#ID] when a localized name exists, and type#ID otherwise; e.g. an
        /// item with ID 369 and no name writes item#369.
        /// </summary>
        public void WriteTo( ITextWriter writer ) {
            string name;
            if( Localize( out name ) ) {
                writer.Write( '\'' );
                writer.Write( name );
                writer.Write( "':[" );
                writer.Write( GetTypeName() );
                writer.Write( '#' );
                writer.Write( ID );
                writer.Write( ']' );
            } else {
                writer.Write( GetTypeName() );
                writer.Write( '#' );
                writer.Write( ID );
            }
        }

        /// <summary>
        /// Takes a writer from MemoryWriter.Get and disposes it through using once the text has
        /// been read.
        /// </summary>
        public override string ToString() {
            using( BRARIMEX.IO.MemoryWriter writer = BRARIMEX.IO.MemoryWriter.Get() ) {
                this.WriteTo( writer );
                return writer.AsText();
            }
        }

        /// <summary>
        /// Gives -1 and false for null or for objects without IHaveID.
        /// </summary>
        static bool ResolveEntityID( object instance, out int entityID ) {
            if( instance == null ) {
                entityID = -1;
                return false;
            }

            if( instance is IHaveID hasEntityID ) {
                entityID = hasEntityID.ID;
                return true;
            }
            entityID = -1;
            return false;
        }

        /// <summary>
        /// IsDefault needs both fields to be zero, while IsUndefined ignores ID; IsEmpty and
        /// HasValue treat UNDEFINED and VOID alike.
        /// </summary>
        public bool IsDefault {
            get {
                return type == UNDEFINED && ID == 0;
            }
        }

        public bool IsVoid {
            get {
                return type == VOID;
            }
        }

        public bool IsUndefined {
            get { return type == UNDEFINED; }
        }

        public bool IsEmpty {
            get { return type == UNDEFINED || type == VOID; }
        }

        public bool HasValue {
            get {
                return type != UNDEFINED && type != VOID;
            }
        }

        /// <summary>
        /// Only VOID is replaced; an undefined entity is returned unchanged.
        /// </summary>
        public GameEntity ValueOrDefault( GameEntity defaultValue ) {
            return type == VOID ? defaultValue : this;
        }
        #region IEquatable<GameEntity>

        public bool Equals( GameEntity x ) {
            return x.type == type && x.ID == ID;
        }

        public override bool Equals( object obj ) {
            return obj is GameEntity && Equals((GameEntity)obj);
        }

        /// <summary>
        /// Delegates to Equality so that struct equality and dictionary hashing agree.
        /// </summary>
        public override int GetHashCode() {
            return GameEntity.Equality.Default.GetHashCode( this );
        }

        private class TypeEquality : IEqualityComparer<Type> {
            public static readonly TypeEquality Default = new TypeEquality();

            /// <summary>
            /// Asymmetric: x matches key y when x is y or derives from or implements it.
            /// </summary>
            public bool Equals( Type x, Type y )
            {
                return y.IsAssignableFrom(x);
            }

            public int GetHashCode( Type x )
            {
                return x.GetHashCode();
            }
        }
        #endregion

        public sealed class Equality : IEqualityComparer<GameEntity> {
            public static readonly Equality Default = new Equality();

            public bool Equals( GameEntity x, GameEntity y ) {
                return x.type == y.type && x.ID == y.ID;
            }

            /// <summary>
            /// Example: type 5 and ID 369 give (17*23+5)*23+369 = 396*23+369 = 9477.
            /// </summary>
            public int GetHashCode( GameEntity x ) {
                int hash = 17;
                hash = hash * 23 + x.type;
                hash = hash * 23 + x.ID;
                return hash;
            }
        }

        #region Index

        /// <summary>
        /// Index entities reuse the struct to carry a plain number; AsIndex reads ID back without
        /// checking the type.
        /// </summary>
        public static GameEntity Index( int index )
        {
            return new GameEntity( INDEX, index );
        }

        public int AsIndex() {
            return this.ID;
        }
        #endregion

        #region Operators

        /// <summary>
        /// Calls, including the evaluation of their arguments, are removed when UNITY_ASSERTIONS is
        /// not defined.
        /// </summary>
        [Conditional("UNITY_ASSERTIONS")]
        public void AssertType( int typeID, string info = "Invalid type!" ) {
            AssertUtility.Check( this.type == typeID, info );
        }

        /// <summary>
        /// A null player converts to Void rather than to the undefined default.
        /// </summary>
        public static implicit operator GameEntity( Player player ) {
            return player != null ? new GameEntity( GameEntity.PLAYER, player.ID ) : GameEntity.Void;
        }

        /// <summary>
        /// Same rule as Equals: both type and ID must match.
        /// </summary>
        public static bool operator ==( GameEntity x, GameEntity y ) {
            return x.type == y.type && x.ID == y.ID;
        }

        public static bool operator !=( GameEntity x, GameEntity y ) {
            return x.type != y.type || x.ID != y.ID;
        }

        #endregion // Operators
    }
}
