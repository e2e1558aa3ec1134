// STAND-IN for the vendor's Jms.IO.Axel library, which no registry serves. It holds only the
// members that PrilaRia calls; build PrilaRia with -p:AxelDll=PATH to use the real DLL instead.
//
// It reads a plain text file of its own (records as ../StandInText.cs reads them):
//   Data | Profile              the kinds of data the file holds: Profile, Centroid, or both
//                               ("Profile, Centroid"); each reader opens only its own kind
//   Description | text          metadata, each optional
//   AcquiredDateTime | text
//   IonizationMode | text
//   CIGas | text
//   Function                    starts the next function (numbered from 0)
//   Scan | 90.0 | 50.1:200 51.0:340
//                               a scan of the last function: retention time in seconds, then
//                               its m/z:intensity points separated by spaces
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Jms.IO.Axel
{
    public class AxelMetadata
    {
        public string Description { get; set; } = "";
        public string AcquiredDateTime { get; set; } = "";
        public string IonizationMode { get; set; } = "";
        public string CIGas { get; set; } = "";
    }

    public abstract class AxelReader
    {
        private class Scan
        {
            public double RetentionTime;
            public double[] Mz;
            public double[] Intensity;
        }

        private readonly string mKind;
        private List<List<Scan>> mFunctions = new List<List<Scan>>();
        private List<Scan> mFunction = new List<Scan>();

        protected AxelReader(string kind) { mKind = kind; }

        public AxelMetadata Metadata { get; private set; } = new AxelMetadata();
        public int NumFunctions { get { return mFunctions.Count; } }
        public int NumScans { get { return mFunction.Count; } }
        // Seconds, as stored in the file.
        public double[] RetentionArray { get { return mFunction.Select(s => s.RetentionTime).ToArray(); } }
        public double[] TicArray { get { return mFunction.Select(s => s.Intensity.Sum()).ToArray(); } }
        public double[] SpectrumMzArray { get; private set; }
        public double[] SpectrumIntensityArray { get; private set; }
        public long NumPointsSpectrum { get { return SpectrumMzArray == null ? 0 : SpectrumMzArray.Length; } }

        public bool OpenFile(string path, ref string msg)
        {
            CloseFile();
            if (!File.Exists(path))
            {
                msg = "No such file: " + path;
                return false;
            }
            var metadata = new AxelMetadata();
            var functions = new List<List<Scan>>();
            string[] kinds = new string[0];
            try
            {
                foreach (string[] f in StandInText.Records(path))
                {
                    switch (f[0])
                    {
                        case "Data": kinds = f[1].Split(',').Select(s => s.Trim()).ToArray(); break;
                        case "Description": metadata.Description = f[1]; break;
                        case "AcquiredDateTime": metadata.AcquiredDateTime = f[1]; break;
                        case "IonizationMode": metadata.IonizationMode = f[1]; break;
                        case "CIGas": metadata.CIGas = f[1]; break;
                        case "Function": functions.Add(new List<Scan>()); break;
                        case "Scan":
                            double[][] points = StandInText.Points(f[2]);
                            functions[functions.Count - 1].Add(new Scan
                            {
                                RetentionTime = StandInText.Number(f[1]),
                                Mz = points[0],
                                Intensity = points[1]
                            });
                            break;
                        default: throw new FormatException("Unknown record: " + f[0]);
                    }
                }
            }
            catch (Exception e)
            {
                msg = "Cannot read " + path + ": " + e.Message;
                return false;
            }
            if (!kinds.Contains(mKind))
            {
                msg = "No " + mKind + " data in " + path;
                return false;
            }
            Metadata = metadata;
            mFunctions = functions;
            return true;
        }

        public void CloseFile()
        {
            Metadata = new AxelMetadata();
            mFunctions = new List<List<Scan>>();
            mFunction = new List<Scan>();
            SpectrumMzArray = null;
            SpectrumIntensityArray = null;
        }

        public bool ChangeFunction(int nFunction, ref string msg)
        {
            if (nFunction < 0 || nFunction >= mFunctions.Count)
            {
                msg = "No function " + nFunction;
                return false;
            }
            mFunction = mFunctions[nFunction];
            return true;
        }

        public bool ReadSpectrum(int nScan, ref string msg)
        {
            if (nScan < 0 || nScan >= mFunction.Count)
            {
                msg = "No scan " + nScan;
                return false;
            }
            SpectrumMzArray = mFunction[nScan].Mz;
            SpectrumIntensityArray = mFunction[nScan].Intensity;
            return true;
        }
    }

    public class ProfileReader : AxelReader
    {
        public ProfileReader() : base("Profile") { }
    }

    public class CentroidReader : AxelReader
    {
        public CentroidReader() : base("Centroid") { }
    }
}
