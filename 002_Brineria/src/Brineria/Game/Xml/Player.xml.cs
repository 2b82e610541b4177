/*
 * Converts the player's staff, storage and trader data between game objects and XML elements, with
 * one XConverter subclass per object type. Staff is written as one element that carries a Workers
 * count, with each prof, transport and pet as a child element. Trader data nests four levels deep:
 * Traders holds Trader elements, each Trader holds Location elements, each Location holds
 * PlayerTraderTrade elements, and each of those may wrap one Trade element. On load, every child
 * object gets a reference back to its parent before it is stored, so the parent is always built
 * first. Most converters hand out one shared instance through a Default property that is created
 * on first access.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;
using System.Collections.Generic;
using Brineria.Game;
using Brineria.Game.Trades;
using Brineria.Game.Jobs;

using BRARIMEX.Collections;



namespace Brineria.Game.Xml
{
    /// <summary>
    /// Builds a PlayerStaff from one element and writes it back. Unlike most converters here it has
    /// no Default instance, so the caller supplies the element name.
    /// </summary>
    public class PlayerStaffXml : XConverter<PlayerStaff>
    {
        /// <summary>
        /// This field is public and typed only as XConverter&lt;PlayerProf&gt;, so it can be
        /// replaced after construction, and both ToObject and ToXml read profs through it.
        /// </summary>
        public XConverter<PlayerProf> playerProfConverter;
        public XConverter<BuildingTransport> transportConverter;
        /// <summary>
        /// Holds the shared PetXml.Default, so every PlayerStaffXml reads and writes pets under the
        /// same "Pet" element name.
        /// </summary>
        private PetXml petConverter;
        public PlayerStaffXml(XName name) : base(name)
        {
            // xProfName is a field initializer, which C# runs before the constructor body, so it
            // already holds "Prof" here and profs are read and written as Prof child elements.
            playerProfConverter = new PlayerProfXml(xProfName);
            // Transports use the shared default converter, whose element name is "Transport".
            transportConverter = BuildingTransportXml.Default;
            petConverter = PetXml.Default;
        }

        private XName xProfName = "Prof";

        public static XName xWorkers = "Workers";

        public override PlayerStaff ToObject(XElement xml)
        {
            // A missing element gives a staff on which InitializeFreeWorkers is never called. An
            // element that only lacks the Workers attribute still gets 2 workers.
            if (xml == null) { return new PlayerStaff(null); }

            PlayerStaff staff = new PlayerStaff(null);

            // The nullable cast gives null for an absent attribute, so the default applies:
            // Workers="5" gives 5, and no attribute gives 2. A non-numeric value throws a
            // FormatException instead.
            int workers = (int?)xml.Attribute(xWorkers) ?? 2;

            staff.InitializeFreeWorkers(workers);

            // The same staff element is passed to all three converters. Each loaded object is
            // pointed back at this staff before it is added to the staff's list.
            foreach (PlayerProf prof in playerProfConverter.ToObjects(xml))
            {
                prof.Staff = staff;
                staff.LazyProfs.Add(prof);
            }

            foreach (BuildingTransport transport in transportConverter.ToObjects(xml))
            {
                transport.PlayerStaff = staff;
                staff.LazyTransports.Add(transport);
            }

            foreach (PlayerPet pet in petConverter.ToObjects(xml))
            {
                pet.PlayerStaff = staff;
                staff.Pets.Add(pet);
            }

            return staff;
        }

        public override XElement ToXml(PlayerStaff value)
        {
            if (value == null) { return null; }

            // Workers is written from WorkersCount, and ToObject passes it back into
            // InitializeFreeWorkers, so the count survives a save and reload.
            XElement xml = new XElement(XName);
            xml.Add(new XAttribute(xWorkers, value.WorkersCount));

            List<PlayerProf> currentProfs = value.LazyProfs;
            for (int i = 0; i < currentProfs.Count; i++)
            {
                PlayerProf professional = currentProfs[i];
                // We don't want to save the fakes
                if (professional.IsFake) { continue; }
                XElement professionalXml = playerProfConverter.ToXml(professional);

                xml.Add(professionalXml);
            }

            // Transports and pets are all written, with no filter like the one used for profs.
            for (int i = 0; i < value.LazyTransports.Count; i++)
            {
                XElement transportXml = transportConverter.ToXml(value.LazyTransports[i]);
                xml.Add(transportXml);
            }

            for (int i = 0; i < value.Pets.Count; i++)
            {
                XElement petXml = petConverter.ToXml(value.Pets[i]);
                xml.Add(petXml);
            }

            return xml;
        }
    }

    /// <summary>
    /// Takes its element name from the caller. PlayerStaffXml creates it with "Prof".
    /// </summary>
    public class PlayerProfXml : XConverter<PlayerProf>
    {
        public XName xId = "id";
        public XName xProfId = "profId";
        public XName xIsQualified = "qualified";
        public XName xIsLocked = "locked";
        public XName xOccupationStatus = "occupation";
        /// <summary>
        /// Two attribute names differ only in case. buildingId holds AssignedPlayerBuildingId,
        /// while building holds buildingID. XML names are case-sensitive, so the two never collide.
        /// </summary>
        public XName xAssignedPlayerBuilding = "buildingId";

        public XName xProficiency = "Proficiency";
        public XName xProfLevel = "level";
        public XName xProfOffsetXP = "xp";
        public XName xBuilding = "building";
        public XName xSpawnPoint = "spawn_id";
        public XName xIsIntroduced = "is_introduced";
        public XName xBlockSpawn = "block_spawn";

        public PlayerProfXml(XName name) : base(name)
        {
        }

        public override PlayerProf ToObject(XElement xml)
        {
            PlayerProf value = new PlayerProf(null);
            // id, profId, locked and qualified are required, because the non-nullable casts throw
            // when the attribute is missing. The remaining attributes fall back to 0 or false.
            value.ID = (int)xml.Attribute(xId);
            value.ProfId = (int)xml.Attribute(xProfId);
            value.IsLocked = (bool)xml.Attribute(xIsLocked);
            value.IsQualified = (bool)xml.Attribute(xIsQualified);
            // The occupation attribute that ToXml writes is not read here, so every loaded prof
            // starts as Free.
            value.OccupationStatus = OccupationStatus.Free;
            value.buildingID = (int?)xml.Attribute(xBuilding) ?? 0;
            value.spawnPointID = (int?)xml.Attribute(xSpawnPoint) ?? 0;
            value.Introduced = (bool?)xml.Attribute(xIsIntroduced) ?? false;
            value.BlockSpawn = (bool?)xml.Attribute(xBlockSpawn) ?? false;

            // The Proficiency child is optional, but once it is present both level and xp must be
            // there or the casts throw.
            XElement proficiencyXml = xml.Element(xProficiency);
            if (proficiencyXml != null)
            {
                int level = (int)proficiencyXml.Attribute(xProfLevel);
                int offsetXP = (int)proficiencyXml.Attribute(xProfOffsetXP);
                value.Proficiency.SetLevel(level);
                value.Proficiency.SetOffsetXP(offsetXP);
            }

            // Only a present buildingId overwrites AssignedPlayerBuildingId. Otherwise the value
            // left by the PlayerProf constructor stays.
            int? playerBuildingId = (int?)xml.Attribute(xAssignedPlayerBuilding);
            if (playerBuildingId != null)
            {
                value.AssignedPlayerBuildingId = playerBuildingId.Value;
            }

            return value;
        }

        public override XElement ToXml(PlayerProf value)
        {
            // XAttribute writes bools as "true" or "false", which the bool casts in ToObject read
            // back. OccupationStatus is stored as its integer value.
            XElement xml = new XElement(XName,
                new XAttribute(xId, value.ID),
                new XAttribute(xProfId, value.ProfId),
                new XAttribute(xIsQualified, value.IsQualified),
        new XAttribute(xIsLocked, value.IsLocked),
                new XAttribute(xOccupationStatus, (int)value.OccupationStatus),
                new XAttribute(xBuilding, value.buildingID),
                new XAttribute(xSpawnPoint, value.spawnPointID),
                new XAttribute(xIsIntroduced, value.Introduced),
                new XAttribute(xBlockSpawn, value.BlockSpawn));

            // The attribute is written only when the building object is set, but its value comes
            // from AssignedPlayerBuildingId. A prof with no building therefore reloads without it.
            if (value.AssignedPlayerBuilding != null)
            {
                xml.Add(new XAttribute(xAssignedPlayerBuilding, value.AssignedPlayerBuildingId));
            }

            // Proficiency is always written, so a saved prof always reloads its level and xp
            // through the branch in ToObject.
            XElement proficiencyXml = new XElement(xProficiency,
                            new XAttribute(xProfLevel, value.Proficiency.Level),
                            new XAttribute(xProfOffsetXP, value.Proficiency.OffsetXP));
            xml.Add(proficiencyXml);

            return xml;
        }
    }

    public class BuildingTransportXml : XConverter<BuildingTransport>
    {
        /// <summary>
        /// Backs Default. It stays null until the first access and is then shared by every caller.
        /// </summary>
        protected static BuildingTransportXml mono = null;

        public XName xID = "id";
        public XName xTransportName = "name";
        public XName xCreatureID = "creatureID";
        public XName xTraderID = "traderID";
        public XName xOwner = "building";

        public BuildingTransportXml(XName name) : base(name)
        {

        }

        /// <summary>
        /// The parameterless form is used by Default, and its element name is "Transport".
        /// </summary>
        public BuildingTransportXml() : this("Transport")
        {

        }

        public static BuildingTransportXml Default
        {
            get
            {
                if (mono == null)
                {
                    mono = new BuildingTransportXml();
                }
                return mono;
            }
        }

        public PlayerBuilding Owner { get; set; }

        public override BuildingTransport ToObject(XElement xml)
        {
            // Every attribute is optional on read: missing numbers load as 0 and a missing name
            // loads as null.
            BuildingTransport transport = new BuildingTransport()
            {
                ID = (int?)xml.Attribute(xID) ?? 0,
                Name = (string)xml.Attribute(xTransportName),
                CreatureID = (int?)xml.Attribute(xCreatureID) ?? 0,
                TraderID = (int?)xml.Attribute(xTraderID) ?? 0,
                playerBuildingID = (int?)xml.Attribute(xOwner) ?? 0
            };

            return transport;
        }


        public override XElement ToXml(BuildingTransport value)
        {
            XElement xml = new XElement(XName,
                new XAttribute(xID, value.ID),
                value.Name != null ? new XAttribute(xTransportName, value.Name) : null,
                new XAttribute(xCreatureID, value.CreatureID),
                new XAttribute(xTraderID, value.TraderID),
                new XAttribute(xOwner, value.playerBuildingID));

            return xml;
        }
    }

    public class PetXml : XConverter<PlayerPet>
    {
        /// <summary>
        /// Uses the same lazy shared-instance pattern as BuildingTransportXml, under the element
        /// name "Pet".
        /// </summary>
        protected static PetXml mono = null;

        public PetXml() : this("Pet")
        {

        }

        public XName xID = "id";
        public XName xName = "name";
        public XName xBuilding = "building";
        public XName xSpawnPoint = "spawn_id";
        public XName xPetModelID = "petID";

        public PetXml(XName name) : base(name)
        {

        }

        public static PetXml Default
        {
            get
            {
                if (mono == null)
                {
                    mono = new PetXml();
                }
                return mono;
            }
        }

        public override PlayerPet ToObject(XElement xml)
        {
            // Every attribute falls back to 0, except the name, which falls back to an empty
            // string, so a pet read from XML never has a null Name.
            PlayerPet pet = new PlayerPet()
            {
                ID = (int?)xml.Attribute(xID) ?? 0,
                Name = (string)xml.Attribute(xName) ?? string.Empty,
                buildingID = (int?)xml.Attribute(xBuilding) ?? 0,
                spawnPointID = (int?)xml.Attribute(xSpawnPoint) ?? 0,
                petEntityID = (int?)xml.Attribute(xPetModelID) ?? 0
            };

            return pet;
        }


        public override XElement ToXml(PlayerPet value)
        {
            XElement xml = new XElement(XName,
                new XAttribute(xID, value.ID),
                new XAttribute(xName, value.Name),
                new XAttribute(xBuilding, value.buildingID),
                new XAttribute(xSpawnPoint, value.spawnPointID),
                new XAttribute(xPetModelID, value.petEntityID));

            return xml;
        }
    }

    public class PlayerStorageXml : XConverter<PlayerStorage>
    {
        protected static PlayerStorageXml defaultConverter;

        public PlayerStorageXml() : this("Storage")
        {

        }

        public XName xType = "type";
        public XName xLevel = "level";
        public XName xCapacity = "capacity";

        public PlayerStorageXml(XName name) : base(name)
        {
        }

        public static PlayerStorageXml Default
        {
            get
            {
                if (defaultConverter == null)
                {
                    defaultConverter = new PlayerStorageXml();
                }
                return defaultConverter;
            }
        }

        public override PlayerStorage ToObject(XElement xml)
        {
            // Level falls back to 1 when absent, while type and Capacity fall back to 0.
            // Attributes are looked up by name, so the different order in ToXml does not matter.
            PlayerStorage value = new PlayerStorage(null)
            {
                type = (int?)xml.Attribute(xType) ?? 0,
                Level = (int?)xml.Attribute(xLevel) ?? 1,
                Capacity = (int?)xml.Attribute(xCapacity) ?? 0
            };
            return value;
        }

        public override XElement ToXml(PlayerStorage value)
        {
            XElement xml = new XElement(XName,
                new XAttribute(xLevel, value.Level),
                new XAttribute(xType, value.type),
                new XAttribute(xCapacity, value.Capacity));

            return xml;
        }
    }

    public class PlayerTradeXml : XConverter<PlayerTrade>
    {
        protected static PlayerTradeXml defaultConverter;

        public PlayerTradeXml() : this("Trade")
        {

        }

        public XName xComplete = "complete";
        public XName xSkipTimerID = "skipID";
        public XName xReward = "Reward";
        public XName xTradeType = "type";
        public XName xTime = "time";
        public XName xDifficulty = "difficulty";
        public XName xTimeDifficulty = "timeDifficulty";
        /// <summary>
        /// Reward entries are written and read through this instance, and each PlayerTradeXml
        /// creates its own.
        /// </summary>
        public GameEntityTransferXml gameEntityTransferXml;


        public JobEntityXml jobEntityXml;

        public PlayerTradeXml(string name) : base(name)
        {
            gameEntityTransferXml = new GameEntityTransferXml();
            jobEntityXml = new JobEntityXml();
        }

        public static PlayerTradeXml Default
        {
            get
            {
                if (defaultConverter == null)
                {
                    defaultConverter = new PlayerTradeXml();
                }
                return defaultConverter;
            }
        }

        public override PlayerTrade ToObject(XElement xml)
        {
            // Several attributes are optional here because ToXml writes them only when they hold a
            // non-default value.
            PlayerTrade trade = new PlayerTrade()
            {
                entity = jobEntityXml.ToFirstObject(xml),
                IsComplete = (bool?)xml.Attribute(xComplete) ?? false,
                Assist = QuestAssistXml.Default.ToFirstObject(xml),
                time = xml.Attribute(xTime).AsInt() ?? 0,
                difficulty = xml.Attribute(xDifficulty).AsInt() ?? 0,
                timeDifficulty = xml.Attribute(xTimeDifficulty).AsFloat() ?? 0
            };

            // An absent type attribute gives (PlayerTradeType)0. ToXml leaves the attribute out
            // only for Regular.
            trade.type = (PlayerTradeType)(xml.Attribute(xTradeType).AsInt() ?? 0);
            // Only the timer ID is restored here. ToXml writes skipID only when it is above 0, so
            // an absent attribute and an ID of 0 load the same way.
            trade.SetSkipTimerID(xml.Attribute(xSkipTimerID).AsInt() ?? 0);

            // When no raw reward was saved there is no Reward child, so Element returns null, and
            // that null is what ToDynamicArray receives.
            trade.SetRawReward(gameEntityTransferXml.ToDynamicArray(xml.Element(xReward)));

            return trade;

        }

        public override XElement ToXml(PlayerTrade value)
        {
            XElement xml = new XElement(XName);
            // The job entity and the quest assist are each nested as a child element only when
            // set. ToObject reads each one back with ToFirstObject.
            if (value.entity != null)
            {
                xml.Add(jobEntityXml.ToXml(value.entity));
            }
            if (value.SkipTimerID > 0)
            {
                xml.Add(new XAttribute(xSkipTimerID, value.SkipTimerID));
            }
            if (value.IsComplete)
            {
                xml.Add(new XAttribute(xComplete, value.IsComplete ? 1 : 0));
            }
            if (value.Assist != null) { xml.Add(QuestAssistXml.Default.ToXml(value.Assist)); }
            if (value.type != PlayerTradeType.Regular) { xml.Add(new XAttribute(xTradeType, (int)value.type)); }

            // time is left out when it is 0 or below, so for example a time of -5 reloads as 0.
            // difficulty and timeDifficulty are always written.
            if (value.time > 0) { xml.Add(new XAttribute(xTime, value.time));  }
            xml.Add(new XAttribute(xDifficulty, value.difficulty));
            xml.Add(new XAttribute(xTimeDifficulty, value.timeDifficulty));

            DynamicArray<GameEntityTransfer> rawReward = value.GetRawReward();
            if (rawReward != null) {
                // The Reward element is attached before it is filled. Because XElement is held by
                // reference, the entries added by SerializeStructTo still end up inside this
                // trade. A non-null but empty array still writes an empty Reward element.
                XElement rewardXml = new XElement(xReward);
                xml.Add(rewardXml);
                gameEntityTransferXml.SerializeStructTo(rewardXml, rawReward);
            }

            return xml;
        }
    }

    public class PlayerTradersXml : XConverter<PlayerTraders>
    {
        protected static PlayerTradersXml defaultConverter;

        public PlayerTradersXml() : this("Traders")
        {

        }

        public PlayerTradersXml(string name) : base(name)
        {
        }

        public static PlayerTradersXml Default
        {
            get
            {
                if (defaultConverter == null)
                {
                    defaultConverter = new PlayerTradersXml();
                }
                return defaultConverter;
            }
        }

        public override PlayerTraders ToObject(XElement xml)
        {
            PlayerTraders value = new PlayerTraders(null);
            // A null result from ToDynamicArray is replaced by an empty array, so SetTraders
            // always receives an array.
            value.SetTraders(PlayerTraderXml.Default.ToDynamicArray(xml) ?? new DynamicArray<PlayerTrader>());

            return value;
        }

        public override XElement ToXml(PlayerTraders value)
        {
            // A null PlayerTraders writes no element at all.
            if (value == null) { return null; }

            XElement xml = new XElement(XName);

            // Each trader is written as a Trader child by the shared PlayerTraderXml.
            PlayerTraderXml.Default.SerializeTo(xml, value.LazyTraders);

            return xml;
        }
    }

    public class PlayerTraderXml : XConverter<PlayerTrader>
    {
        protected static PlayerTraderXml defaultConverter;

        public PlayerTraderXml() : this("Trader")
        {

        }

        public XName xEntityID = "entity";

        public PlayerTraderXml(string name) : base(name)
        {

        }

        public static PlayerTraderXml Default
        {
            get
            {
                if (defaultConverter == null)
                {
                    defaultConverter = new PlayerTraderXml();
                }
                return defaultConverter;
            }
        }

        public override PlayerTrader ToObject(XElement xml)
        {
            PlayerTrader value = new PlayerTrader();
            value.EntityID = xml.Attribute(xEntityID).AsInt() ?? 0;
            // Locations is never left null, because an empty array replaces a null result.
            value.Locations = PlayerTraderLocationXml.Default.ToDynamicArray(xml) ?? new DynamicArray<PlayerTraderPresence>();

            // Walks only the first size slots of the backing array and points each location back
            // at its trader. With Locations.size at 3, slots 0 to 2 are linked.
            for (int i = 0; i < value.Locations.size; i++)
            {
                PlayerTraderPresence location = value.Locations.array[i];
                location.Trader = value;
            }

            return value;
        }

        public override XElement ToXml(PlayerTrader value)
        {
            XElement xml = new XElement(XName);

            xml.Add(new XAttribute(xEntityID, value.EntityID));

            PlayerTraderLocationXml.Default.SerializeTo(xml, value.Locations);

            return xml;
        }
    }

    public class PlayerTraderLocationXml : XConverter<PlayerTraderPresence>
    {
        protected static PlayerTraderLocationXml defaultConverter;

        public PlayerTraderLocationXml() : this("Location")
        {

        }

        public XName xID = "id";
        public XName xPresence = "presence";
        public XName xCooldown = "cooldown";
        public XName xEntityID = "entity";

        public PlayerTraderLocationXml(string name) : base(name)
        {

        }

        public static PlayerTraderLocationXml Default
        {
            get
            {
                if (defaultConverter == null)
                {
                    defaultConverter = new PlayerTraderLocationXml();
                }
                return defaultConverter;
            }
        }

        public override PlayerTraderPresence ToObject(XElement xml)
        {
            // presence is written only when true, and then as 1. An absent attribute reads as
            // false, and 1 reads as true through the bool? cast.
            PlayerTraderPresence value = new PlayerTraderPresence()
            {
                PresentHereNow = (bool?)xml.Attribute(xPresence) ?? false,
            };

            // Only the cooldown timer's ID is kept on load. ToXml writes it from CooldownTimer.ID
            // when a timer object exists.
            value.SetCooldownTimerID(xml.Attribute(xCooldown).AsInt() ?? 0);

            value.EntityID = xml.Attribute(xEntityID).AsInt() ?? 0;

            value.Trades = PlayerTraderTradeXml.Default.ToDynamicArray(xml) ?? new DynamicArray<PlayerTraderTrade>();

            // Links each trade back to this location in the same way as in PlayerTraderXml, over
            // the first Trades.size entries.
            for (int i = 0; i < value.Trades.size; i++)
            {
                PlayerTraderTrade trade = value.Trades.array[i];
                trade.Presence = value;
            }
            return value;
        }

        public override XElement ToXml(PlayerTraderPresence value)
        {
            XElement xml = new XElement(XName);

            if (value.PresentHereNow)
            {
                xml.Add(new XAttribute(xPresence, value.PresentHereNow ? 1 : 0));
            }

            if (value.CooldownTimer != null) { xml.Add(new XAttribute(xCooldown, value.CooldownTimer.ID)); }

            xml.Add(new XAttribute(xEntityID, value.EntityID));

            // Each trade is written as a PlayerTraderTrade child.
            PlayerTraderTradeXml.Default.SerializeTo(xml, value.Trades);

            return xml;
        }
    }

    /// <summary>
    /// Each entry may wrap one complete PlayerTrade, so this converter uses PlayerTradeXml.Default
    /// in both directions.
    /// </summary>
    public class PlayerTraderTradeXml : XConverter<PlayerTraderTrade>
    {
        protected static PlayerTraderTradeXml defaultConverter;

        public PlayerTraderTradeXml() : this("PlayerTraderTrade")
        {
        }

        public XName xCooldown = "cooldown";
        public XName xEntityID = "entity";
        public XName xTradeType = "tradeType";

        public PlayerTraderTradeXml(string name) : base(name)
        {

        }


        public static PlayerTraderTradeXml Default
        {
            get
            {
                if (defaultConverter == null)
                {
                    defaultConverter = new PlayerTraderTradeXml();
                }
                return defaultConverter;
            }
        }

        public override PlayerTraderTrade ToObject(XElement xml)
        {
            PlayerTraderTrade value = new PlayerTraderTrade()
            {
                EntityID = xml.Attribute(xEntityID).AsInt() ?? 0,
                tradeType = (ItemTradeType)(xml.Attribute(xTradeType).AsInt() ?? 0)
            };
            // The nested Trade element is optional. When it is present, its owner is pointed back
            // at this entry; when it is absent, PlayerTrade stays null.
            PlayerTrade playerTrade = PlayerTradeXml.Default.ToFirstObject(xml);
            value.PlayerTrade = playerTrade;
            if (playerTrade != null) {
                playerTrade.owner = value;
            }

            // Mirrors ToXml, which writes cooldown only when CooldownTimerID is above 0, so an
            // absent attribute loads as 0.
            value.SetCooldownTimerID(xml.Attribute(xCooldown).AsInt() ?? 0);

            return value;
        }

        public override XElement ToXml(PlayerTraderTrade value)
        {
            XElement xml = new XElement(XName);

            xml.Add(new XAttribute(xEntityID, value.EntityID));

            PlayerTrade playerTrade = value.GetRawPlayerTrade();

            // A null result from GetRawPlayerTrade writes no Trade child, which ToObject then
            // loads as a null PlayerTrade.
            if (playerTrade != null) { xml.Add(PlayerTradeXml.Default.ToXml(playerTrade)); } 

            if (value.CooldownTimerID > 0)
            {
                xml.Add(new XAttribute(xCooldown, value.CooldownTimerID));
            }

            // tradeType is always written as an integer. ToObject casts it back to ItemTradeType
            // and uses 0 when it is absent.
            xml.Add(new XAttribute(xTradeType, (int)value.tradeType));
                
            return xml;
        }
    }
}
