Sample meta-probeset list for SampleGene-1_0, release 1
